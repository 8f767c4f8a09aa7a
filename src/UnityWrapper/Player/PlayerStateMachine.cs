/*
 * Holds the player's single high-level state, such as Free or Inventory, and announces each
 * change.
 */
using System;
using UnityEngine;

namespace UnityWrapper.Player
{
    public class PlayerStateMachine : MonoBehaviour
    {
        [Header("Entity State")]
        [SerializeField] private AllEntityStates _currentState;
        public AllEntityStates CurrentState => _currentState;

        public event Action OnStateChanged;

        /// <summary>
        /// Setting the state it already has is ignored, so nothing is logged or raised; the event
        /// carries no arguments, so listeners read CurrentState.
        /// </summary>
        public void ChangeState(AllEntityStates state)
        {
            if (CurrentState == state) return;

            var oldState = _currentState;
            _currentState = state;
            Debug.Log($"[PlayerState] Entity state changed: {oldState} -> {state}");

            OnStateChanged?.Invoke();
        }

        public bool IsFree => _currentState == AllEntityStates.Free;
        public bool IsInventory => _currentState == AllEntityStates.Inventory;
    }
}
