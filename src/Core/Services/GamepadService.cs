/*
 * Gives the whole game one static gamepad facade over a DeviceDetector. Initialize must run first
 * with a MonoBehaviour to host coroutines; it creates the detector, copies its category and relays
 * later category changes into CurrentDevice and OnDeviceChanged. Rumble goes to any connected pad,
 * while light bar, player LED and trigger calls go out only when the category is PS5. Vibrate and
 * the DualSense setters raise matching events. Shutdown disposes the detector and clears the
 * references so that Initialize can run again.
 */
using System.Collections;
using Core.Devices;
using Core.Interfaces;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.LowLevel;
using UnityEngine.InputSystem.DualShock;
using UnityWrappers.Player;
using UniSense;


namespace Core.Services
{
    public static class GamepadService
    {
        private static IDeviceDetector _detector;
        private static IGamepadVibration _vibration;
        private static IDualSenseFeatures _dualsense;
        private static MonoBehaviour _coroutineRunner;
        /// <summary>
        /// Stays PC, the enum default, until Initialize runs, so the DualSense gates stay closed
        /// before then.
        /// </summary>
        private static ControlDevicesEnum _currentDevice;

        public static ControlDevicesEnum CurrentDevice 
        { 
            get => _currentDevice; 
            private set => _currentDevice = value; 
        }


        public static event System.Action<ControlDevicesEnum> OnDeviceChanged;
        public static event System.Action<float, float, float> OnVibration;
        public static event System.Action<Color> OnLightBarColorChanged;
        public static event System.Action<int> OnPlayerLEDChanged;
        public static event System.Action<DualSenseTriggerEffectType, byte, byte, byte> OnTriggerEffect;

        public static bool IsAnyGamepadConnected => Gamepad.current != null;
        public static bool IsDualSense => CurrentDevice == ControlDevicesEnum.PS5;
        public static bool IsDualShock4 => CurrentDevice == ControlDevicesEnum.PS4;
        public static bool IsXbox => CurrentDevice == ControlDevicesEnum.XBOX;

        /// <summary>
        /// Ignored while a detector exists, so the first runner passed stays in use.
        /// </summary>
        public static void Initialize(MonoBehaviour runner)
        {
            if (_detector != null) return;

            _coroutineRunner = runner;
            _detector = new DeviceDetector(runner);



            // DeviceDetector implements all three interfaces, so both casts succeed and all three
            // fields point to one object.
            _vibration = _detector as IGamepadVibration;
            _dualsense = _detector as IDualSenseFeatures;

            // CurrentDevice starts from the pad found at creation, then changes through this event,
            // which fires only on an actual change.
            CurrentDevice = _detector.CurrentDevice;
            _detector.OnDeviceChanged += device =>
            {
                CurrentDevice = device;
                OnDeviceChanged?.Invoke(device);
            };

            Debug.Log("🎮 GamepadService инициализирован");
        }

        /// <summary>
        /// Subscribers to this class's events and the stored runner are kept.
        /// </summary>
        public static void Shutdown()
        {
            if (_detector is DeviceDetector det)
                det.Dispose();

            _detector = null;
            _vibration = null;
            _dualsense = null;
        }

        /// <summary>
        /// OnVibration fires only once the call has reached the detector.
        /// </summary>
        public static void Vibrate(float leftMotor = 0.5f, float rightMotor = 0.5f, float duration = 0.3f)
        {
            if (_vibration == null || !IsAnyGamepadConnected) return;
            
            _vibration.SetVibration(leftMotor, rightMotor, duration);
            OnVibration?.Invoke(leftMotor, rightMotor, duration);
        }

        public static void StopVibration()
        {
            _vibration?.StopVibration();
        }

        /// <summary>
        /// The right motor gets half: the default 0.8 gives 0.8 and 0.4 for 0.2 s.
        /// </summary>
        public static void VibrateOnImpact(float strength = 0.8f)
        {
            Vibrate(strength, strength * 0.5f, 0.2f);
        }

        public static void VibrateSoft(float duration = 0.1f)
        {
            Vibrate(0.2f, 0.3f, duration);
        }

        public static void VibrateStrong(float duration = 0.5f)
        {
            Vibrate(1f, 1f, duration);
        }

        public static void VibratePulse(float duration = 1f)
        {
            if (_coroutineRunner != null)
                _coroutineRunner.StartCoroutine(PulseVibrationRoutine(duration));
        }

        /// <summary>
        /// Adds a fixed 0.3 s per cycle rather than measured time: a duration of 1 runs cycles at
        /// 0, 0.3, 0.6 and 0.9, which makes four pulses. Each pulse requests 0.1 s, so the
        /// detector's timer cuts the motors before the explicit stop at 0.2 s.
        /// </summary>
        private static IEnumerator PulseVibrationRoutine(float duration)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                Vibrate(1f, 1f, 0.1f);
                yield return new WaitForSeconds(0.2f);
                StopVibration();
                yield return new WaitForSeconds(0.1f);
                elapsed += 0.3f;
            }
        }

        public static void SetLightBarColor(Color color)
        {
            // Before Initialize, or on any non-PS5 pad, this returns without raising the event.
            if (_dualsense == null || !IsDualSense) return;
            
            _dualsense.SetLightBarColor(color);
            OnLightBarColorChanged?.Invoke(color);
        }

        public static void SetPlayerLED(int ledNumber)
        {
            if (_dualsense == null || !IsDualSense) return;
            
            _dualsense.SetPlayerLED(ledNumber);
            OnPlayerLEDChanged?.Invoke(ledNumber);
        }

        /// <summary>
        /// Defaults here are end 255 and strength 128, unlike the detector's zeros.
        /// </summary>
        public static void SetTriggerEffect(DualSenseTriggerEffectType type, byte start = 0, byte end = 255, byte strength = 128)
        {
            if (_dualsense == null || !IsDualSense) return;
            
            _dualsense.SetTriggerEffect(type, start, end, strength);
            OnTriggerEffect?.Invoke(type, start, end, strength);
        }

        public static void ResetTriggers()
        {
            if (_dualsense == null || !IsDualSense) return;
            _dualsense.ResetTriggers();
        }

        /// <summary>
        /// Right-trigger resistance from 200 to 255 at force 200, a red light bar, and a 0.1 s
        /// rumble that is stronger on the right motor.
        /// </summary>
        public static void ShootingEffect()
        {
            if (!IsDualSense) return;
            SetTriggerEffect(DualSenseTriggerEffectType.Section, 200, 255, 200);
            SetLightBarColor(Color.red);
            Vibrate(0.3f, 0.8f, 0.1f);
        }

        /// <summary>
        /// Scales speed to a byte by truncation, so 0.5 gives 127 and 1 gives 255, and uses that as
        /// the continuous force.
        /// </summary>
        public static void DrivingEffect(float speed)
        {
            if (!IsDualSense) return;
            byte strength = (byte)(speed * 255);
            SetTriggerEffect(DualSenseTriggerEffectType.Continuous, 0, 255, strength);
        }

        /// <summary>
        /// pullAmount sets the section start, which moves toward 255 as the pull grows: 0.5 gives
        /// 127.
        /// </summary>
        public static void BowEffect(float pullAmount)
        {
            if (!IsDualSense) return;
            byte strength = (byte)(pullAmount * 255);
            SetTriggerEffect(DualSenseTriggerEffectType.Section, strength, 255, 200);
        }

        public static string GetGamepadName()
        {
            return GamepadHelper.GetGamepadName(0);
        }

        public static bool CanVibrate => _vibration != null && IsAnyGamepadConnected;

        /// <summary>
        /// Сбрасывает все эффекты геймпада до дефолтных значений
        /// </summary>
        public static void ResetAllEffects()
        {
            // Rumble stops on any pad before the DualSense part runs.
            StopVibration();

            // Сбрасываем эффекты DualSense геймпада
            if (IsDualSense && _dualsense != null)
            {
                // Errors are logged as warnings and not rethrown; the light bar and LED setters
                // still raise their events.
                try
                {
                    // Устанавливаем дефолтные значения
                    if (Gamepad.current != null)
                    {
                        SetLightBarColor(Color.black);
                        SetPlayerLED(0);
                        ResetTriggers();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning($"Ошибка при сбросе эффектов DualSense: {e.Message}");
                }
            }
        }
    }
}
