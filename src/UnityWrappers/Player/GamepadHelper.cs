/*
 * Reports whether a gamepad is connected and which family it belongs to, using the names that
 * Input.GetJoystickNames returns. The name list is cached in static fields shared by all callers.
 * It is refreshed at most once a second, or at once through RefreshCache.
 */
using UnityEngine;
using Core.Devices; // где лежит ControlDevicesEnum

namespace UnityWrappers.Player
{
    public static class GamepadHelper
    {
        /// <summary>
        /// Can contain empty strings for disconnected slots, so entries are filtered before use.
        /// </summary>
        private static string[] _cachedJoystickNames;
        private static float _lastCacheUpdate;
        private const float CACHE_DURATION = 1f;
        public static bool IsAnyGamepadConnected
        {
            get
            {
                UpdateCacheIfNeeded();
                // Input.GetJoystickNames can keep an empty entry for an unplugged pad, so only a
                // named entry counts.
                return _cachedJoystickNames != null && 
                       System.Array.Exists(_cachedJoystickNames, n => !string.IsNullOrEmpty(n));
            }
        }
        
        /// <summary>
        /// Only the first named pad is checked; matching is by lowercase substring, with the PS5
        /// tests before PS4 and Xbox.
        /// </summary>
        public static ControlDevicesEnum GetCurrentDeviceType()
        {
            if (!IsAnyGamepadConnected) return ControlDevicesEnum.PC;
            
            // IsAnyGamepadConnected has just confirmed a named entry in this same array, so Find
            // does not return null here.
            string name = System.Array.Find(_cachedJoystickNames, n => !string.IsNullOrEmpty(n)).ToLower();

            if (name.Contains("dualsense") || name.Contains("ps5"))
                return ControlDevicesEnum.PS5;
            if (name.Contains("dualshock") || name.Contains("ps4"))
                return ControlDevicesEnum.PS4;
            if (name.Contains("xbox") || name.Contains("xinput"))
                return ControlDevicesEnum.XBOX;
            return ControlDevicesEnum.Other;
        }
        
        public static string GetGamepadName(int index = 0)
        {
            UpdateCacheIfNeeded();
            
            // Indexes the raw list, so it can return an empty string for a slot whose pad was
            // unplugged.
            if (_cachedJoystickNames != null && index >= 0 && index < _cachedJoystickNames.Length)
            {
                return _cachedJoystickNames[index];
            }
            
            return string.Empty;
        }
        
        private static void UpdateCacheIfNeeded()
        {
            // Refreshes when the cache is more than one second old or was never filled. After a
            // fill at t = 3.0, calls up to t = 4.0 reuse it and the first call after that
            // refreshes.
            if (Time.time - _lastCacheUpdate > CACHE_DURATION || _cachedJoystickNames == null)
            {
                _cachedJoystickNames = Input.GetJoystickNames();
                _lastCacheUpdate = Time.time;
            }
        }

        public static void RefreshCache()
        {
            _cachedJoystickNames = Input.GetJoystickNames();
            _lastCacheUpdate = Time.time;
        }
    }
}
