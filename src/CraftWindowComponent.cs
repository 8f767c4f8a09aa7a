/*
 * Builds one clickable tile per recipe asset and shows a recipe's name, description and
 * ingredients while the pointer is over its tile. Clicking a tile crafts the recipe when the bound
 * inventory holds enough of each ingredient. Initialization must run first, because it binds the
 * inventory that clicks read and creates the tiles. After a craft, the inventory window is hidden
 * and reopened through UIManager, which calls Initialization again and rebuilds every tile. Right
 * click (Fire2) hides the window through UIManager, and disabling it raises OnCraftWindowClosed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Core.Interfaces;
using ScriptableObjects.Models;
using TMPro;
using UnityEngine;

public class CraftWindowComponent : MonoBehaviour
{
    [SerializeField] private List<RecipeCraftSO> _recipeCrafts;
    [SerializeField] private List<ItemInCraftComponent> _itemInCrafts = new List<ItemInCraftComponent>();
    [SerializeField] private UnityEngine.UI.GridLayoutGroup _grid;
    [SerializeField] private ItemInCraftComponent  _itemPrefab;
    
    [Header("Description Panel")]
    [SerializeField] private Transform _descriptionPanel;
    [SerializeField] private TextMeshProUGUI _nameText;
    [SerializeField] private TextMeshProUGUI _descriptionText;
    [SerializeField] private TextMeshProUGUI _recipeText;
    
    private IInventoryOwner _inventory;

    public event Action OnCraftWindowClosed;

    private void OnEnable()
    {
        // The panel is hidden each time the window opens, so text left from an earlier hover is
        // not shown.
        _descriptionPanel.gameObject.SetActive(false);
    }
    private void OnDisable()
    {
        // This fires on every disable, including hides done through UIManager, which listens to
        // put the player back in the Free state.
        OnCraftWindowClosed?.Invoke();
    }
    private void Update()
    {
        if(Input.GetButtonDown("Fire2"))
        {
            UIManager.Instance.HideCraftUI();
            return;
        }
    }

    /// <summary>
    /// Earlier tiles are destroyed before new ones are made, so repeated calls do not stack
    /// duplicate tiles or duplicate handlers.
    /// </summary>
    public void Initialization(IInventoryOwner inventory)
    {
        _inventory = inventory;
        ClearItems();
        
        foreach(var recipeCraft in _recipeCrafts)
        {
            var newItem = Instantiate(_itemPrefab, _grid.transform);
            
            newItem.InitilizeData(recipeCraft);
            newItem.OnPoinerClickEvent += OnCraftItemClick;
            newItem.OnPointerEnterEvent += OnCraftItemHover;
            newItem.OnPointerExitEvent += OnCraftItemExit;

            _itemInCrafts.Add(newItem);
        }
    }
    /// <summary>
    /// Every ingredient is checked before any is removed, so a missing ingredient leaves the
    /// inventory untouched. A successful craft adds one result item with quantity 1.
    /// </summary>
    private void OnCraftItemClick(ItemInCraftComponent clickedItem)
    {
        var recipeData = clickedItem.NewRecipe.Data;

        foreach (var ingredient in recipeData.Ingredients)
        {
            if (!HasItem(ingredient.ItemData, ingredient.Amount))
            {
                Debug.Log("Not enough ingredients!");
                return;
            }
        }
        foreach (var ingredient in recipeData.Ingredients)
        {
            RemoveItem(ingredient.ItemData, ingredient.Amount);
        }

        _inventory.AddItem(new Core.Models.Item(recipeData.Result, 1));
        
        // Hiding and showing again reruns both Initialization calls, so the craft tiles and
        // inventory grid are rebuilt from the updated inventory.
        UIManager.Instance.HideInventoryUI();
        UIManager.Instance.ShowInventoryUICraft(_inventory);
        
        Debug.Log($"Crafted {recipeData.Name}!");
    }
    private void OnCraftItemHover(ItemInCraftComponent hoveredItem)
    {
        _descriptionPanel.gameObject.SetActive(true);
        
        _nameText.text = hoveredItem.NewRecipe.Data.Name;
        _descriptionText.text = hoveredItem.NewRecipe.Data.Description;
        _recipeText.text = GetRecipe(hoveredItem.NewRecipe.Data);
    }
    private void OnCraftItemExit()
    {
        _descriptionPanel.gameObject.SetActive(false);
        
        _nameText.text = string.Empty;
        _descriptionText.text = string.Empty;
        _recipeText.text = string.Empty;
    }

    /// <summary>
    /// Joins the ingredients as "name: amount" with ", " between them and no trailing separator.
    /// For example, two ingredients give "A: 2, B: 1", and an empty list gives an empty string.
    /// </summary>
    private string GetRecipe(RecipeCraftSO recipeData)
    {
        var result = new StringBuilder();

        for (int i = 0; i < recipeData.Ingredients.Count; i++)
        {
            var ingredient = recipeData.Ingredients[i];
            result.Append($"{ingredient.ItemData.Name}: {ingredient.Amount}");

            if (i < recipeData.Ingredients.Count - 1)            
                result.Append(", ");            
        }

        return result.ToString();
    }

    /// <summary>
    /// Counts matching entries, not their Quantity. Two entries of the same item with quantity 5
    /// each count as 2.
    /// </summary>
    private bool HasItem(ItemSO itemData, int amount)
    {
        int count = 0;

        foreach (var item in _inventory.Items)
        {
            if (item.Data == itemData)
                count++;
        }

        return count >= amount;
    }
    /// <summary>
    /// Walks from the end, so removals that shrink Items keep the lower indices valid. It stops
    /// after amount matching entries are removed or the list is exhausted.
    /// </summary>
    private void RemoveItem(ItemSO itemData, int amount)
    {
        for (int i = _inventory.Items.Count - 1; i >= 0 && amount > 0; i--)
        {
            var item = _inventory.Items[i];

            if (item.Data == itemData)
            {
                _inventory.RemoveItem(item);
                amount--;
            }
        }
    }

    private void ClearItems()
    {
        for (int i = 0; i < _itemInCrafts.Count; i++)
        {
            Destroy(_itemInCrafts[i].gameObject);
        }

        _itemInCrafts.Clear();
    }
}
