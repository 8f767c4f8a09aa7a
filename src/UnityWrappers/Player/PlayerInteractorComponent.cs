/*
 * Lets the player use whatever trigger they are currently standing in. Triggers register and
 * unregister themselves through SetCurrentTrigger and ClearCurrentTrigger. Update calls
 * InteractWith on a Fire1 press while the PlayerStateMachine reports the player free. The trigger
 * receives this component and can reach its Inventory through InventoryOwner.
 */
using UnityEngine;
using Core.Interfaces;
using Core.Models;
using Core.Implementations;
using UnityWrapper;
using UnityWrapper.Player;

namespace UnityWrappers.Player
{
    public class PlayerInteractorComponent : MonoBehaviour, IInteractor, ICanHaveCurrentTrigger
    {
        [SerializeField] private bool _canInteract =true;
        [SerializeField] private float _interactionRange = 3f;
        
        private InteractionService _interactionService;
        private PlayerStateMachine _stateMachine;
        private ITrigger _currentTrigger;

        public bool CanInteract => _canInteract;

        public IInventoryOwner InventoryOwner { get; private set; }

        /// <summary>
        /// Each field is created only if still empty, so values assigned earlier are kept. A
        /// PlayerStateMachine on the same object is required, because Update and SetInteractorState
        /// use it without a null check.
        /// </summary>
        private void Awake()
        {
            if (_interactionService == null)
            {
                _interactionService = new InteractionService();
            }
            if (InventoryOwner == null)
            {
                InventoryOwner = new Inventory();
            }
            if (_stateMachine == null)
            {
                _stateMachine = GetComponent<PlayerStateMachine>();
            }
        }

        
        private void Update()
        {
            if (!_stateMachine.IsFree)
                return;
            if (Input.GetButtonDown("Fire1") && _currentTrigger != null)
            {
               InteractWith(_currentTrigger);
            }
        }
        public void SetCanInteract(bool value)
        {
            _canInteract = value;
        }

        /// <summary>
        /// Callable directly, bypassing the IsFree check in Update, but still refused while
        /// _canInteract is false.
        /// </summary>
        public void InteractWith(ITrigger trigger)
        {
            if (_canInteract == false) return;
            trigger.Interact(this);
            // Logged after Interact, so the count includes any items the trigger just added.
            Debug.Log($"Player interacting with trigger: {trigger.GetType().Name}/ Inventory items count: {InventoryOwner.Items.Count}");
        }

        public void SetCurrentTrigger(ITrigger trigger)
        {
            _currentTrigger = trigger;
        }
        
        public void ClearCurrentTrigger(ITrigger trigger)
        {
            // Only the trigger that is still current is cleared.
            if (_currentTrigger == trigger)
                _currentTrigger = null;
        }

        public void SetInteractorState(AllEntityStates state)
        {
            _stateMachine.ChangeState(state);
        }
    }
}
