/*
 * DualSense-only outputs: light bar, player LED, trigger effects and resets. DeviceDetector
 * implements it and skips the calls unless a DualSense is current.
 */
using UnityEngine;
using UniSense;

namespace Core.Interfaces
{
    public interface IDualSenseFeatures
    {
        void SetLightBarColor(Color color);
        void SetPlayerLED(int ledNumber);
        void SetTriggerEffect(DualSenseTriggerEffectType effectType, byte start = 0, byte end = 0, byte strength = 0);
        void ResetTriggers();
        void ResetAllFeatures();
        bool IsConnected { get; }
    }
}
