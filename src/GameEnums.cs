/// <summary>
/// Enums for game progress and the mobile input scheme; control values are stored and shown as
/// their ints.
/// </summary>
public enum GameState
{
	Playing,
	Won
}

public enum MobileControlType
{
    Swipe,
    Buttons,
    Joystick
}
