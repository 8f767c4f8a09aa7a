// Stand-in for the Unity engine's legacy Input, the Input System and UniSense (not part of the game): state that the host sets, pads that keep what they are sent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }

    /// <summary>
    /// Buttons and keys go down or up at the start of the next frame after the host asks; a press is
    /// down for exactly that one frame.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<string> _held = new HashSet<string>();
        static readonly HashSet<string> _down = new HashSet<string>();
        static readonly HashSet<string> _up = new HashSet<string>();
        static readonly List<(string Name, bool Down)> _pending = new List<(string, bool)>();
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        internal static void Reset()
        {
            _held.Clear(); _down.Clear(); _up.Clear(); _pending.Clear(); _axes.Clear();
        }

        internal static void BeginFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (var (name, down) in _pending)
            {
                if (down && _held.Add(name)) _down.Add(name);
                if (!down && _held.Remove(name)) _up.Add(name);
            }
            _pending.Clear();
        }

        /// <summary>Host side: a button or key (by its KeyCode name) goes down or up at the next frame.</summary>
        public static void SetButton(string name, bool down) => _pending.Add((name, down));

        /// <summary>Host side: an axis keeps this value until set again.</summary>
        public static void SetAxis(string name, float value) => _axes[name] = value;

        /// <summary>
        /// Any axis name never passed to SetAxis gives 0 here, whereas Unity throws an
        /// ArgumentException for an axis that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxisRaw(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// A button name never passed to SetButton gives false in all three button queries here,
        /// whereas Unity throws an ArgumentException for a button that is not set up.
        /// </summary>
        public static bool GetButton(string buttonName) => _held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => _down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => _up.Contains(buttonName);
        /// <summary>
        /// Keys and buttons share one set here, so SetButton("A", true) also makes
        /// GetKeyDown(KeyCode.A) true on the next frame; in Unity, keys and virtual buttons are
        /// tracked apart.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key.ToString());
        public static bool anyKeyDown => _down.Count > 0;

        public static string[] GetJoystickNames() =>
            InputSystem.InputSystem.devices.OfType<Gamepad>().Select(d => d.displayName).ToArray();
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange { Added, Removed, Disconnected, Reconnected, Enabled, Disabled }

    public class InputDevice
    {
        public string displayName { get; protected set; }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; }

        public float lowFrequencyMotorSpeed { get; private set; }
        public float highFrequencyMotorSpeed { get; private set; }

        public Gamepad() { displayName = "Gamepad"; }

        /// <summary>
        /// Only records the speeds for the host to read back, whereas the Input System sends them
        /// to the device as a rumble command.
        /// </summary>
        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            lowFrequencyMotorSpeed = lowFrequency;
            highFrequencyMotorSpeed = highFrequency;
        }

        public virtual void ResetHaptics() => SetMotorSpeeds(0f, 0f);
    }

    public static class InputSystem
    {
        static readonly List<InputDevice> _devices = new List<InputDevice>();

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
        public static IReadOnlyList<InputDevice> devices => _devices;

        /// <summary>Plugs in a device; the newest gamepad becomes current.</summary>
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            _devices.Add(device);
            if (device is Gamepad pad) Gamepad.current = pad;
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (!_devices.Remove(device)) return;
            if (Gamepad.current == device) Gamepad.current = _devices.OfType<Gamepad>().LastOrDefault();
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        internal static void Reset()
        {
            _devices.Clear();
            Gamepad.current = null;
        }
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShock4GamepadHID : Gamepad
    {
        public DualShock4GamepadHID() { displayName = "DualShock 4 Wireless Controller"; }
    }
}

namespace UnityEngine.InputSystem.XInput
{
    public class XInputController : Gamepad
    {
        public XInputController() { displayName = "Xbox Controller"; }
    }
}

namespace UniSense
{
    public enum DualSenseTriggerEffectType : byte { Off, Continuous, Section }

    public struct DualSenseContinuousResistanceProperties
    {
        public byte StartPosition;
        public byte Force;
    }

    public struct DualSenseSectionResistanceProperties
    {
        public byte StartPosition;
        public byte EndPosition;
        public byte Force;
    }

    public struct DualSenseTriggerState
    {
        public DualSenseTriggerEffectType EffectType;
        public DualSenseContinuousResistanceProperties Continuous;
        public DualSenseSectionResistanceProperties Section;
    }

    public struct PlayerLedState
    {
        public byte Value;
        public bool Fade;

        public PlayerLedState(byte value, bool fade)
        {
            Value = value;
            Fade = fade;
        }
    }

    /// <summary>Only the parts that are set are sent to the pad.</summary>
    public struct DualSenseGamepadState
    {
        public PlayerLedState? PlayerLed;
        public DualSenseTriggerState? LeftTrigger;
        public DualSenseTriggerState? RightTrigger;
    }

    public class DualSenseGamepadHID : Gamepad
    {
        public UnityEngine.Color LightBarColor { get; private set; } = UnityEngine.Color.black;
        public PlayerLedState PlayerLed { get; private set; }
        public DualSenseTriggerState LeftTrigger { get; private set; }
        public DualSenseTriggerState RightTrigger { get; private set; }

        public DualSenseGamepadHID() { displayName = "DualSense Wireless Controller"; }

        /// <summary>
        /// The light bar, player LED and trigger settings are only stored here for the host to read
        /// back, whereas UniSense sends them to the controller.
        /// </summary>
        public void SetLightBarColor(UnityEngine.Color color) => LightBarColor = color;

        public void SetGamepadState(DualSenseGamepadState state)
        {
            if (state.PlayerLed.HasValue) PlayerLed = state.PlayerLed.Value;
            if (state.LeftTrigger.HasValue) LeftTrigger = state.LeftTrigger.Value;
            if (state.RightTrigger.HasValue) RightTrigger = state.RightTrigger.Value;
        }

        public void ResetMotorSpeeds() => SetMotorSpeeds(0f, 0f);

        public override void ResetHaptics()
        {
            base.ResetHaptics();
            LeftTrigger = default;
            RightTrigger = default;
        }
    }
}
