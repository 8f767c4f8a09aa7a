/// <summary>
/// Named colour choices plus Error, Info and Disabled entries.
/// </summary>
public enum GamepadLightColor
{
    Red,
    Green,
    Blue,
    Yellow,
    Cyan,
    Magenta,
    Black,
    White,
    Error,
    Info,
    Disabled
}
