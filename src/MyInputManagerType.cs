/// <summary>
/// A local player's input device, as MyInputManager.PlayerInputType holds it.
/// </summary>
public enum MyInputManagerType
{
	Keyboard,
	Gamepad
}
