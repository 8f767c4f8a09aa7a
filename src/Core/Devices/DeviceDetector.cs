/*
 * Tracks which kind of gamepad is current and drives its rumble motors and DualSense-only outputs.
 * The constructor subscribes to Input System device changes. Connect-type and disconnect-type
 * changes re-read Gamepad.current and reclassify it, raise OnDeviceChanged only when the category
 * differs, and refresh the cached DualSense reference that gates the light bar, LED and trigger
 * calls. Timed rumble is ended by a coroutine hosted on the MonoBehaviour passed in. Dispose
 * resets the DualSense outputs and unsubscribes.
 */
using Core.Interfaces;

using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.XInput;
using UniSense;

namespace Core.Devices
{
    /// <summary>
    /// PC means no gamepad is current; Other is any gamepad that is not a DualSense, DualShock 4 or
    /// XInput pad.
    /// </summary>
    public enum ControlDevicesEnum
    {
        PC,
        PS4,
        PS5,
        XBOX,
        Other
    }

    public interface IGamepadVibration
    {
        void SetVibration(float leftMotor, float rightMotor, float duration = 0f);
        void StopVibration();
        bool IsVibrationSupported { get; }
    }

    public interface IDeviceDetector
    {
        ControlDevicesEnum CurrentDevice { get; }
        event System.Action<ControlDevicesEnum> OnDeviceChanged;
    }

    public class DeviceDetector : IDeviceDetector, IGamepadVibration, IDualSenseFeatures
    {
        /// <summary>
        /// Pending auto-stop timer, kept so that a newer timed vibration or StopVibration can
        /// cancel it.
        /// </summary>
        private Coroutine _vibrationCoroutine;
        private MonoBehaviour _coroutineRunner;
        /// <summary>
        /// Null unless the current pad is a DualSense; every DualSense method returns early on
        /// null.
        /// </summary>
        private DualSenseGamepadHID _dualsense;

        public ControlDevicesEnum CurrentDevice { get; private set; }
        public event System.Action<ControlDevicesEnum> OnDeviceChanged;
        public bool IsVibrationSupported { get; private set; }
        public bool IsConnected => Gamepad.current != null;
        public bool IsDualSense => _dualsense != null; 

        /// <summary>
        /// CurrentDevice starts at its default, PC, so the first detection raises the event only if
        /// a pad exists, and at that point no one is subscribed yet.
        /// </summary>
        public DeviceDetector(MonoBehaviour coroutineRunner)
        {
            _coroutineRunner = coroutineRunner;
            InputSystem.onDeviceChange += OnDeviceChange;
            DetectCurrentDevice();
            UpdateDualSenseReference();
        }

        private void OnDeviceChange(InputDevice device, InputDeviceChange change)
        {
            // Other change kinds are ignored.
            switch (change)
            {
                case InputDeviceChange.Added:
                case InputDeviceChange.Reconnected:
                case InputDeviceChange.Enabled:
                    Debug.Log($"Устройство подключено: {device.displayName}");
                    DetectCurrentDevice();
                    UpdateDualSenseReference();
                    break;

                case InputDeviceChange.Removed:
                case InputDeviceChange.Disconnected:
                case InputDeviceChange.Disabled:
                    Debug.Log($"Устройство отключено: {device.displayName}");
                    DetectCurrentDevice();
                    // Acts on whatever Gamepad.current is after detection, and returns early if no
                    // pad remains.
                    StopVibration();
                    // The DualSense reference follows the pad that stays current, if any.
                    UpdateDualSenseReference();
                    break;
            }
        }

        private void UpdateDualSenseReference()
        {
            _dualsense = Gamepad.current as DualSenseGamepadHID;
        }

        /// <summary>
        /// DualSense is tested before DualShock 4 and XInput; any pad counts as vibration-capable.
        /// </summary>
        private void DetectCurrentDevice()
        {
            ControlDevicesEnum previousDevice = CurrentDevice;

            if (Gamepad.current != null)
            {
                if (Gamepad.current is DualSenseGamepadHID)
                    CurrentDevice = ControlDevicesEnum.PS5;
                else if (Gamepad.current is DualShock4GamepadHID)
                    CurrentDevice = ControlDevicesEnum.PS4;
                else if (Gamepad.current is XInputController)
                    CurrentDevice = ControlDevicesEnum.XBOX;
                else
                    CurrentDevice = ControlDevicesEnum.Other;

                IsVibrationSupported = true;
            }
            else
            {
                CurrentDevice = ControlDevicesEnum.PC;
                IsVibrationSupported = false;
            }

            // Categories are compared, not devices, so swapping one Xbox pad for another raises no
            // event.
            if (previousDevice != CurrentDevice)
            {
                OnDeviceChanged?.Invoke(CurrentDevice);
            }
        }

        /// <summary>
        /// A positive duration starts a timer that replaces any earlier one, so the latest duration
        /// wins: (1, 1, 0.3) followed a moment later by (0.2, 0.2, 1) leaves 0.2 running for a full
        /// second. A duration of zero or less keeps the motors on until StopVibration, while an
        /// older timer that is still pending still fires.
        /// </summary>
        public void SetVibration(float leftMotor, float rightMotor, float duration = 0f)
        {
            if (Gamepad.current == null) return;

            Gamepad.current.SetMotorSpeeds(leftMotor, rightMotor);

            if (duration > 0)
            {
                if (_vibrationCoroutine != null)
                {
                    _coroutineRunner.StopCoroutine(_vibrationCoroutine);
                }
                _vibrationCoroutine = _coroutineRunner.StartCoroutine(StopVibrationAfterDelay(duration));
            }
        }

        /// <summary>
        /// With no pad current it returns before the timer is touched.
        /// </summary>
        public void StopVibration()
        {
            if (Gamepad.current == null) return;

            Gamepad.current.SetMotorSpeeds(0f, 0f);

            if (_vibrationCoroutine != null)
            {
                _coroutineRunner.StopCoroutine(_vibrationCoroutine);
                _vibrationCoroutine = null;
            }
        }

        /// <summary>
        /// The StopVibration it calls also clears the stored handle.
        /// </summary>
        private IEnumerator StopVibrationAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            StopVibration();
        }

        public void SetLightBarColor(Color color)
        {
            if (_dualsense == null) return;
            _dualsense.SetLightBarColor(color);
        }

        /// <summary>
        /// ledNumber is cast to byte, so only its low eight bits are sent.
        /// </summary>
        public void SetPlayerLED(int ledNumber)
        {
            if (_dualsense == null) return;

            var state = new DualSenseGamepadState
            {
                PlayerLed = new PlayerLedState((byte)ledNumber, true)
            };

            _dualsense.SetGamepadState(state);
        }

        /// <summary>
        /// Only the right trigger is set. Continuous uses start and strength and ignores end;
        /// Section uses all three; other types are sent with no properties.
        /// </summary>
        public void SetTriggerEffect(
            DualSenseTriggerEffectType effectType,
            byte start = 0,
            byte end = 0,
            byte strength = 0)
        {
            if (_dualsense == null) return;

            var trigger = new DualSenseTriggerState
            {
                EffectType = effectType
            };

            switch (effectType)
            {
                case DualSenseTriggerEffectType.Continuous:
                    trigger.Continuous = new DualSenseContinuousResistanceProperties
                    {
                        StartPosition = start,
                        Force = strength
                    };
                    break;

                case DualSenseTriggerEffectType.Section:
                    trigger.Section = new DualSenseSectionResistanceProperties
                    {
                        StartPosition = start,
                        EndPosition = end,
                        Force = strength
                    };
                    break;
            }

            var state = new DualSenseGamepadState
            {
                RightTrigger = trigger
            };

            _dualsense.SetGamepadState(state);
        }

        public void ResetTriggers()
        {
            if (_dualsense == null) return;

            var state = new DualSenseGamepadState
            {
                RightTrigger = new DualSenseTriggerState
                {
                    EffectType = DualSenseTriggerEffectType.Off
                },
                LeftTrigger = new DualSenseTriggerState
                {
                    EffectType = DualSenseTriggerEffectType.Off
                }
            };

            _dualsense.SetGamepadState(state);
        }

        /// <summary>
        /// SetLightBarColor repeats the null check.
        /// </summary>
        public void ResetAllFeatures()
        {
            if (_dualsense == null) return;

            _dualsense.ResetHaptics();
            _dualsense.ResetMotorSpeeds();
            SetLightBarColor(Color.black);
        }

        /// <summary>
        /// Unsubscribing still runs when ResetAllFeatures returns early because there is no
        /// DualSense.
        /// </summary>
        public void Dispose()
        {
            ResetAllFeatures();
            InputSystem.onDeviceChange -= OnDeviceChange;
        }
    }
}
