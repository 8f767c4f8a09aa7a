/*
 * Maps a GamepadLightColor value to a Unity Color. The status values reuse plain colors: Error is
 * red, Info is cyan and Disabled is gray. Any value not listed falls back to white.
 */
using UnityEngine;

public static class GamepadLightColors
{
    public static Color GetColor(GamepadLightColor color)
    {
        return color switch
        {
            GamepadLightColor.Red => Color.red,
            GamepadLightColor.Green => Color.green,
            GamepadLightColor.Blue => Color.blue,
            GamepadLightColor.Yellow => Color.yellow,
            GamepadLightColor.Cyan => Color.cyan,
            GamepadLightColor.Magenta => Color.magenta,
            GamepadLightColor.Black => Color.black,
            GamepadLightColor.White => Color.white,
            GamepadLightColor.Error => Color.red,
            GamepadLightColor.Info => Color.cyan,
            GamepadLightColor.Disabled => Color.gray,
            _ => Color.white
        };
    }

}
