/*
 * Keeps the set of triggers currently in reach and announces each entry and exit. It lets an
 * interactor use a trigger only while that trigger is registered and available and the interactor
 * allows it.
 */
using System;
using System.Collections.Generic;
using Core.Interfaces;

namespace Core.Implementations
{
    public class InteractionService
    {
        /// <summary>
        /// A HashSet ignores duplicates, so the activated and deactivated events fire only on a
        /// real add or remove.
        /// </summary>
        private readonly HashSet<ITrigger> _activeTriggers = new HashSet<ITrigger>();
        public IReadOnlyCollection<ITrigger> ActiveTriggers => _activeTriggers;
        
        public event Action<ITrigger> OnTriggerActivated;
        public event Action<ITrigger> OnTriggerDeactivated;
        
        public void RegisterTrigger(ITrigger trigger)
        {
            if (_activeTriggers.Add(trigger))
            {
                OnTriggerActivated?.Invoke(trigger);
            }
        }
        
        public void UnregisterTrigger(ITrigger trigger)
        {
            if (_activeTriggers.Remove(trigger))
            {
                OnTriggerDeactivated?.Invoke(trigger);
            }
        }
        
        public bool TryInteract(ITrigger trigger, IInteractor interactor)
        {
            // The checks short-circuit in order, so an unregistered trigger is rejected before its
            // IsAvailable is read.
            if (!_activeTriggers.Contains(trigger) || !trigger.IsAvailable || !interactor.CanInteract)
                return false;

            trigger.Interact(interactor);
            return true;
        }
    }
}
