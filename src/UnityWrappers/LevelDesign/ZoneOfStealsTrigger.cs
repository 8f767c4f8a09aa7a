/*
 * Stealth zone: each interaction toggles stealth on the interactor's ISteals component, going into
 * stealth with this zone's transform or leaving it if already hidden.
 */
using Core.Interfaces;
using UnityEngine;

namespace UnityWrappers.LevelDesign
{
    public class ZoneOfStealsTrigger : TriggerWrapperBase
    {
        [Header("Stealth Settings")]
        [SerializeField] private bool _showDebugLog = true;

        public override void Interact(IInteractor interactor)
        {
            if (!IsAvailable) return;

            // Only MonoBehaviour interactors work, since ISteals is looked up on their GameObject;
            // without ISteals nothing happens and no event is raised.
            var interactorObj = (interactor as MonoBehaviour)?.gameObject;
            if (interactorObj == null) return;

            var steals = interactorObj.GetComponent<ISteals>();
            if (steals != null)
            {
                if (_showDebugLog)
                {
                    Debug.Log($"[ZoneOfSteals] Interact: {interactorObj.name}");
                }

                if (steals.InSteals)
                {
                    steals.ExitSteals();
                }
                else
                {
                    steals.GoToSteals(transform);
                }

                OnInteracted(interactor);
            }
        }
    }
}
