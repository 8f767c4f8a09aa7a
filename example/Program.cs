using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UniSense;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.XInput;

namespace Example
{
    /// <summary>
    /// The host's part: registers the scenes, loads the splash, runs the player loop and turns typed
    /// lines into the player's input. All the game does, it does through src/.
    /// </summary>
    public static class Program
    {
        const string Usage = "usage: wait N | press NAME | hold NAME [VALUE] | release NAME | hover TEXT | leave TEXT | click TEXT | connect dualsense|dualshock4|xbox|other | disconnect | show | quit";
        static readonly string[] Buttons = { "Fire1", "Fire2", "Dash", "Jump", "Inventory", "Running" };
        static readonly string[] Axes = { "Horizontal", "Vertical" };

        public static void Main()
        {
            Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
                ?? Path.Combine(Path.GetTempPath(), "hub-example-save");
            Scenes.Register();
            Host.LoadScene(Scenes.Splash);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                if (!Run(line)) Console.WriteLine(Usage);
            }
        }

        static bool Run(string line)
        {
            var parts = line.Split(' ', 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    if (!int.TryParse(arg, out int frames) || frames < 0) return false;
                    Host.Frames(frames);
                    return true;
                case "press":
                    if (!IsButton(arg)) return false;
                    Input.SetButton(arg, true);
                    Host.Frames(1);
                    Input.SetButton(arg, false);
                    Host.Frames(1);
                    return true;
                case "hold":
                    var words = arg.Split(' ');
                    if (Axes.Contains(words[0]))
                    {
                        if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return false;
                        Input.SetAxis(words[0], value);
                        return true;
                    }
                    if (words.Length != 1 || !IsButton(arg)) return false;
                    Input.SetButton(arg, true);
                    return true;
                case "release":
                    if (Axes.Contains(arg)) Input.SetAxis(arg, 0f);
                    else if (IsButton(arg)) Input.SetButton(arg, false);
                    else return false;
                    return true;
                case "hover":
                    return Pointer<IPointerEnterHandler>(arg, h => h.OnPointerEnter(new PointerEventData(null)));
                case "leave":
                    return Pointer<IPointerExitHandler>(arg, h => h.OnPointerExit(new PointerEventData(null)));
                case "click":
                    return Pointer<IPointerClickHandler>(arg, h => h.OnPointerClick(new PointerEventData(null)));
                case "connect":
                    switch (arg)
                    {
                        case "dualsense": InputSystem.AddDevice<DualSenseGamepadHID>(); return true;
                        case "dualshock4": InputSystem.AddDevice<DualShock4GamepadHID>(); return true;
                        case "xbox": InputSystem.AddDevice<XInputController>(); return true;
                        case "other": InputSystem.AddDevice<Gamepad>(); return true;
                    }
                    return false;
                case "disconnect":
                    if (Gamepad.current == null) return false;
                    InputSystem.RemoveDevice(Gamepad.current);
                    return true;
                case "show":
                    Show();
                    return true;
            }
            return false;
        }

        static bool IsButton(string name) => Buttons.Contains(name) || Enum.TryParse<KeyCode>(name, out _);

        /// <summary>
        /// Finds the active UI object named TEXT or showing TEXT, then hands the pointer event to the
        /// first handler on it or its parents, as the event system bubbles it.
        /// </summary>
        static bool Pointer<T>(string text, Action<T> send) where T : class
        {
            foreach (var target in Host.Objects.Where(g => g.activeInHierarchy &&
                (g.name == text || g.GetComponent<TextMeshProUGUI>()?.text == text)))
            {
                for (var t = target.transform; t != null; t = t.parent)
                {
                    var handler = t.GetComponent<T>();
                    if (handler != null)
                    {
                        send(handler);
                        return true;
                    }
                }
            }
            Console.WriteLine($"nothing to {typeof(T).Name.Replace("IPointer", "").Replace("Handler", "").ToLower()} named \"{text}\"");
            return true;
        }

        /// <summary>What a screen would show: sprites with positions, texts, health bars and the pad.</summary>
        static void Show()
        {
            Console.WriteLine($"scene: {Host.ActiveScene}");
            foreach (var go in Host.Objects.Where(g => g.activeInHierarchy))
            {
                var sprite = go.GetComponent<SpriteRenderer>();
                if (sprite != null && sprite.enabled && sprite.sprite != null)
                    Console.WriteLine($"  sprite {go.name} at {(Vector2)go.transform.position} scale {go.transform.localScale.x:F0}" +
                        (go.transform.rotation.y != 0f ? $" rotation {go.transform.rotation}" : ""));
                var text = go.GetComponent<TextMeshProUGUI>();
                if (text != null && !string.IsNullOrEmpty(text.text))
                    Console.WriteLine($"  text {go.name}: \"{text.text}\"");
                var audio = go.GetComponent<AudioSource>();
                if (audio != null)
                    Console.WriteLine($"  music {audio.clip?.name}: {(audio.isPlaying ? "playing" : "stopped")}, loop {audio.loop}, volume {audio.volume.ToString("F2", CultureInfo.InvariantCulture)}");
                if (go.GetComponent<UIBarScaler>() != null)
                    Console.WriteLine($"  bar {go.name}: width {((RectTransform)go.transform).rect.width.ToString("F1", CultureInfo.InvariantCulture)}");
            }
            var pad = Gamepad.current;
            if (pad == null)
            {
                Console.WriteLine("  pad: none");
                return;
            }
            Console.Write($"  pad {pad.displayName}: motors {pad.lowFrequencyMotorSpeed.ToString("F2", CultureInfo.InvariantCulture)}/{pad.highFrequencyMotorSpeed.ToString("F2", CultureInfo.InvariantCulture)}");
            if (pad is DualSenseGamepadHID ds)
                Console.Write($", light bar {ds.LightBarColor}, LED {ds.PlayerLed.Value}, triggers {ds.LeftTrigger.EffectType}/{ds.RightTrigger.EffectType}");
            Console.WriteLine();
        }
    }
}
