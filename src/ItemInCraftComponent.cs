/*
 * Shows one craft recipe as a clickable list entry. InitilizeData builds a Recipe from the
 * RecipeCraftSO and shows its Name, and the Unity EventSystem's pointer callbacks are forwarded as
 * events for a parent to handle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Core.Models;
using ScriptableObjects.Models;
using Core.Interfaces;
using Core.Implementations;

public class ItemInCraftComponent : MonoBehaviour,
    IPointerEnterHandler,
    IPointerExitHandler,
    IPointerClickHandler
{
    [SerializeField] private TextMeshProUGUI _textComponent;
    [SerializeField] private Image _icon;

    /// <summary>
    /// Null until InitilizeData runs.
    /// </summary>
    public IRecipe NewRecipe { get; private set; }
    public event Action<ItemInCraftComponent> OnPointerEnterEvent;
    public event Action<ItemInCraftComponent> OnPoinerClickEvent;
    /// <summary>
    /// Unlike the enter and click events, this one passes no sender.
    /// </summary>
    public event Action OnPointerExitEvent;

    public void InitilizeData(RecipeCraftSO data)
    {
        NewRecipe = new Recipe(data);
        _textComponent.text = data.Name;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnPoinerClickEvent?.Invoke(this);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnterEvent?.Invoke(this);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerExitEvent?.Invoke();
    }
}
