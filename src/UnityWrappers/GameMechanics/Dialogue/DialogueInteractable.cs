/*
 * Trigger that opens the dialogue stored in its DialogueSO when interacted with, optionally only
 * once.
 */
using ScriptableObjects.Models;
using Core.Interfaces;
using UnityEngine;
using UnityWrappers.LevelDesign;

namespace UnityWrappers.GameMechanics.Dialogue
{

    public class DialogueInteractable : TriggerWrapperBase
    {
        [Header("Dialogue Data")]
        [SerializeField] private DialogueSO dialogueData;

        [Header("Settings")]
        [SerializeField] private bool isOneTimeDialogue = false;
        
        private bool wasUsed;

        /// <summary>
        /// Opens the UI before setting the interactor's state, then raises the interaction event;
        /// wasUsed is set only after a successful run and is not serialized.
        /// </summary>
        public override void Interact(IInteractor interactor)
        {
            if (!CanInteract()) return;

            UIManager.Instance.ShowDialogueUI(dialogueData);
            interactor.SetInteractorState(_stateSetToInteractor);

            OnInteracted(interactor);

            if (isOneTimeDialogue)
            {
                wasUsed = true;
            }
        }

        /// <summary>
        /// Refuses when the trigger is unavailable, when no data is assigned (with a warning), or
        /// when a one-time dialogue has already played.
        /// </summary>
        private bool CanInteract()
        {
            if (!IsAvailable) return false;

            if (dialogueData == null)
            {
                Debug.LogWarning("DialogueData is null");
                return false;
            }

            if (isOneTimeDialogue && wasUsed) return false;

            return true;
        }
    }
}
