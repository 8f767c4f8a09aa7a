/*
 * Zone that adds gamepad feedback when the player enters or leaves it, on top of the base
 * trigger's events.
 */
using Core.Interfaces;
using Core.Services;
using UnityEngine;
using UnityWrappers.LevelDesign;
using UnityWrappers.Player;

namespace UnityWrappers.Triggers
{
    public class ZoneTrigger : TriggerWrapperBase
    {
        [Header("Gamepad")]
        [SerializeField]
        private GamepadLightColor _zoneColor;
        /// <summary>
        /// The base runs first so the range events fire before any feedback. For the player only,
        /// it vibrates at strength 0.8 and, on a connected DualSense, sets the light bar to this
        /// zone's color.
        /// </summary>
        protected override void OnInteractorEnter(IInteractor interactor)
        {
            base.OnInteractorEnter(interactor);

            if (interactor is PlayerInteractorComponent)
            {
                GamepadService.VibrateOnImpact(0.8f);
                if (GamepadService.IsDualSense && GamepadService.IsAnyGamepadConnected)
                {
                    GamepadService.SetLightBarColor(GamepadLightColors.GetColor(_zoneColor));
                }
            }


        }

        /// <summary>
        /// When the player leaves, all gamepad effects are reset, not just this zone's color; any
        /// other interactor leaving only produces a log.
        /// </summary>
        protected override void OnInteractorExit(IInteractor interactor)
        {
            base.OnInteractorExit(interactor);

            if (interactor is PlayerInteractorComponent)
            {
                GamepadService.ResetAllEffects();
            }
            else
            {
                Debug.Log($"[{gameObject.name}] Enemy left zone!");
            }

        }


    }

}
