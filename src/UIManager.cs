/*
 * Scene-wide access point that opens and closes the craft, inventory, equipment and dialogue
 * panels. Awake keeps the first instance as Instance, destroys later copies and hides every panel.
 * Start subscribes to the craft and dialogue close events, so closing either returns the player
 * state machine to Free; OnDestroy unsubscribes. IsInventoryOpened reflects the inventory window's
 * state.
 */
using Core.Interfaces;
using ScriptableObjects.Models;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance { get; private set; }

    [Header("Craft & Inventory")]
    [SerializeField] private CraftWindowComponent _craftPanel;
    [SerializeField] private InventoryWindowComponent _inventoryWindowComponent;
    [SerializeField] private Transform _equipInventoryWindow;
    [SerializeField] private UnityWrapper.Player.PlayerStateMachine _playerStateMachine;

    [Header("Dialogue")]
    [SerializeField] private DialogueWindowComponent _dialogueWindowComponent;

    public bool IsInventoryOpened { get; private set; }

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            // A duplicate still runs DisableAllPanels on its own references, because Destroy takes
            // effect later.
            Destroy(gameObject);
        }

        DisableAllPanels();
    }

    private void Start()
    {
        if(_craftPanel != null)
        {
            _craftPanel.OnCraftWindowClosed += WindowHasClosed;
        }
        if(_dialogueWindowComponent != null)
        {
            _dialogueWindowComponent.OnDialogueClosed += WindowHasClosed;
        }
    }

    private void OnDestroy()
    {
        if(_craftPanel != null)
        {
            _craftPanel.OnCraftWindowClosed -= WindowHasClosed;
        }
        if(_dialogueWindowComponent != null)
        {
            _dialogueWindowComponent.OnDialogueClosed -= WindowHasClosed;
        }
    }

    private void DisableAllPanels()
    {
        // Unity's null check, not "?.", so an unassigned or destroyed panel is skipped.
        if (_craftPanel != null) _craftPanel.gameObject.SetActive(false);
        if (_inventoryWindowComponent != null) _inventoryWindowComponent.gameObject.SetActive(false);
        if (_dialogueWindowComponent != null) _dialogueWindowComponent.gameObject.SetActive(false);
        if (_equipInventoryWindow != null) _equipInventoryWindow.gameObject.SetActive(false);
    }

    public void ShowCraftUI()
    {
        // Mostrar panel de craft
        _craftPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Also closes the inventory and equipment windows, so they leave together with crafting.
    /// </summary>
    public void HideCraftUI()
    {
        // Ocultar panel de craft
        _craftPanel.gameObject.SetActive(false);
        
        HideInventoryUI();
    }
    public void ShowDialogueUI(DialogueSO data)
    {
        _dialogueWindowComponent.gameObject.SetActive(true);
        _dialogueWindowComponent.StartDialogue(data);
    }

    public void HideDialogueUI()
    {
        _dialogueWindowComponent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the inventory next to crafting without the equipment window. It does not activate the
    /// craft panel itself; it only rebuilds the panel's tiles.
    /// </summary>
    public void ShowInventoryUICraft(IInventoryOwner inventory)
    {
        _inventoryWindowComponent.gameObject.SetActive(true);
        
        _craftPanel.Initialization(inventory);
        _inventoryWindowComponent.Initialization(inventory);
        
        IsInventoryOpened = true;
    }

    /// <summary>
    /// Shows the inventory with the equipment window and no craft tiles.
    /// </summary>
    public void ShowInventory(IInventoryOwner inventory)
    {
        _inventoryWindowComponent.gameObject.SetActive(true);
        
        _inventoryWindowComponent.Initialization(inventory);
        
        _equipInventoryWindow.gameObject.SetActive(true);

        IsInventoryOpened = true;
    }

    public void HideInventoryUI()
    {
        _inventoryWindowComponent.gameObject.SetActive(false);
        _equipInventoryWindow.gameObject.SetActive(false);

        IsInventoryOpened = false;
    }
    
    private void WindowHasClosed()
    {
        _playerStateMachine.ChangeState(UnityWrapper.Player.AllEntityStates.Free);
    }
}
