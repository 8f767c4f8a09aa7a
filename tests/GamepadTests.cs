/*
 * Checks GamepadService and GamepadHelper against devices added and removed through the Input
 * System. The device type follows the most recently added pad (Xbox, PS4, PS5 or Other) and falls
 * back to PC when none is left. After RefreshCache, the name and type come from the pad that
 * remains. On a DualSense, the tests check rumble, light bar colour, player LEDs and trigger
 * effects, and that the hub's light zone sets these on entry and clears them on exit. The last
 * test shows that calls made before a pad exists, or after Shutdown, do nothing, and that
 * DualSense-only effects skip an Xbox pad.
 */
using Core.Devices;
using Core.Services;
using UniSense;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.InputSystem.XInput;
using UnityWrappers.Player;
using Xunit;

namespace Game.Tests
{
    public class GamepadTests : HubTest
    {
        /// <summary>
        /// Moves the player instantly, then runs two frames so the zone's trigger enter or exit can
        /// register before the asserts.
        /// </summary>
        static void PlacePlayer(float x)
        {
            Find("Player").transform.position = new Vector3(x, 0f, 0f);
            Host.Frames(2);
        }

        [Fact]
        public void LightZoneRumblesAndColoursTheDualSenseAndLeavingResetsIt()
        {
            // The pad is plugged in before the hub starts.
            var pad = InputSystem.AddDevice<DualSenseGamepadHID>();
            LoadHub();
            Assert.Equal(ControlDevicesEnum.PS5, GamepadService.CurrentDevice);

            // Entering the zone sets rumble to 0.8 and 0.4 and turns the light bar blue. Fifteen
            // frames later the low motor is off again.
            PlacePlayer(10.5f);
            PlacePlayer(11.5f);
            Assert.Equal((0.8f, 0.4f), (pad.lowFrequencyMotorSpeed, pad.highFrequencyMotorSpeed));
            Assert.Equal(Color.blue, pad.LightBarColor);
            Host.Frames(15);
            Assert.Equal(0f, pad.lowFrequencyMotorSpeed);

            // The LED and bow effect are set before leaving the zone, so the asserts can show that
            // exit resets them: light bar black, LED 0, both triggers off.
            GamepadService.SetPlayerLED(3);
            GamepadService.BowEffect(0.5f);
            PlacePlayer(15f);
            Assert.Equal(Color.black, pad.LightBarColor);
            Assert.Equal(0, pad.PlayerLed.Value);
            Assert.Equal(DualSenseTriggerEffectType.Off, pad.RightTrigger.EffectType);
            Assert.Equal(DualSenseTriggerEffectType.Off, pad.LeftTrigger.EffectType);
        }

        [Fact]
        public void DevicesAreDetectedByTypeAndNamedFromTheJoystickNames()
        {
            LoadHub();
            Assert.Equal(ControlDevicesEnum.PC, GamepadHelper.GetCurrentDeviceType());
            var xbox = InputSystem.AddDevice<XInputController>();
            Assert.Equal(ControlDevicesEnum.XBOX, GamepadService.CurrentDevice);
            var ds4 = InputSystem.AddDevice<DualShock4GamepadHID>();
            Assert.Equal(ControlDevicesEnum.PS4, GamepadService.CurrentDevice);
            var other = InputSystem.AddDevice<Gamepad>();
            Assert.Equal(ControlDevicesEnum.Other, GamepadService.CurrentDevice);
            InputSystem.RemoveDevice(other);
            InputSystem.RemoveDevice(ds4);
            // After the other pads are removed, RefreshCache is called before the name and type
            // are read, which then come from the remaining Xbox pad.
            GamepadHelper.RefreshCache();
            Assert.Equal("Xbox Controller", GamepadService.GetGamepadName());
            Assert.Equal(ControlDevicesEnum.XBOX, GamepadHelper.GetCurrentDeviceType());
            InputSystem.RemoveDevice(xbox);
            // Removing the last pad returns CurrentDevice to PC without a RefreshCache call.
            Assert.Equal(ControlDevicesEnum.PC, GamepadService.CurrentDevice);

            InputSystem.AddDevice<DualSenseGamepadHID>();
            GamepadHelper.RefreshCache();
            Assert.Equal(ControlDevicesEnum.PS5, GamepadHelper.GetCurrentDeviceType());
        }

        [Fact]
        public void DualSenseEffectsReachThePad()
        {
            LoadHub();
            var pad = InputSystem.AddDevice<DualSenseGamepadHID>();

            // A pulse sets the low motor to full, and it is back at zero 14 frames later.
            GamepadService.VibratePulse(0.3f);
            Assert.Equal(1f, pad.lowFrequencyMotorSpeed);
            Host.Frames(14);
            Assert.Equal(0f, pad.lowFrequencyMotorSpeed);

            // The shooting effect turns the light bar red and sets the motors to 0.3 and 0.8. It
            // also sets a Section right trigger from 200 to 255 with force 200.
            GamepadService.ShootingEffect();
            Assert.Equal(Color.red, pad.LightBarColor);
            Assert.Equal((0.3f, 0.8f), (pad.lowFrequencyMotorSpeed, pad.highFrequencyMotorSpeed));
            Assert.Equal(DualSenseTriggerEffectType.Section, pad.RightTrigger.EffectType);
            Assert.Equal((200, 255, 200), (pad.RightTrigger.Section.StartPosition, pad.RightTrigger.Section.EndPosition, pad.RightTrigger.Section.Force));

            // The 0.5 strength appears as 127 out of 255, both as the continuous force and as the
            // bow section's start.
            GamepadService.DrivingEffect(0.5f);
            Assert.Equal(DualSenseTriggerEffectType.Continuous, pad.RightTrigger.EffectType);
            Assert.Equal(127, pad.RightTrigger.Continuous.Force);
            GamepadService.BowEffect(0.5f);
            Assert.Equal(127, pad.RightTrigger.Section.StartPosition);
            GamepadService.SetPlayerLED(2);
            Assert.Equal(2, pad.PlayerLed.Value);
        }

        [Fact]
        public void CallsDoNothingBeforeInitializeWithoutAPadOrOnAnotherPad()
        {
            LoadHub();
            int vibrations = 0;
            // Counts OnVibration events. A Vibrate call made before any pad exists raises none.
            GamepadService.OnVibration += (l, r, d) => vibrations++;
            GamepadService.Vibrate(1f, 1f, 0.1f);
            Assert.Equal(0, vibrations);

            var xbox = InputSystem.AddDevice<XInputController>();
            // The shooting effect leaves an Xbox pad's motor at zero. VibrateOnImpact(0.8) drives
            // it at 0.4 and raises exactly one event.
            GamepadService.ShootingEffect();
            Assert.Equal(0f, xbox.highFrequencyMotorSpeed);
            GamepadService.VibrateOnImpact(0.8f);
            Assert.Equal(0.4f, xbox.highFrequencyMotorSpeed);
            Assert.Equal(1, vibrations);

            // After Shutdown, a newly added DualSense gets neither the light bar colour nor the
            // rumble.
            GamepadService.Shutdown();
            var pad = InputSystem.AddDevice<DualSenseGamepadHID>();
            GamepadService.SetLightBarColor(Color.red);
            GamepadService.Vibrate(1f, 1f, 0.1f);
            Assert.Equal(Color.black, pad.LightBarColor);
            Assert.Equal(0f, pad.lowFrequencyMotorSpeed);
        }
    }
}
