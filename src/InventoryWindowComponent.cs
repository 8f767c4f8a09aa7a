/*
 * Fills a grid with one tile per inventory entry, showing its sprite and quantity. Initialization
 * binds the inventory and rebuilds the grid, destroying the earlier tiles. The grid shows the
 * inventory as of the last call and does not follow later changes on its own.
 */
using System.Collections.Generic;
using Core.Interfaces;
using UnityEngine;

public class InventoryWindowComponent : MonoBehaviour
{
    [SerializeField] private List<ItemInInventoryComponent> _itemInInventory = new List<ItemInInventoryComponent>();
    [SerializeField] private UnityEngine.UI.GridLayoutGroup _grid;
    [SerializeField] private ItemInInventoryComponent  _itemPrefab;
    private IInventoryOwner _inventory;

    public void Initialization(IInventoryOwner inventory)
    {
        _inventory = inventory;
        
        InitializeItems();
    }
    
    private void InitializeItems()
    {
        // With no inventory bound, the existing tiles are left as they are.
        if(_inventory == null)
            return;
        
        ClearItems();

        foreach(var itemData in _inventory.Items)
        {
            var newItem = Instantiate(_itemPrefab, _grid.transform);
            newItem.InitilizeData(itemData.Data);
            newItem.SetAmountItems(itemData.Quantity);
            
            _itemInInventory.Add(newItem);
        }
    }

    private void ClearItems()
    {
        for (int i = 0; i < _itemInInventory.Count; i++)
        {
            Destroy(_itemInInventory[i].gameObject);
        }

        _itemInInventory.Clear();
    }
}
