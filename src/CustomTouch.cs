using UnityEngine;

/// <summary>
/// One touch of the current frame, as the menus hand it to the game.
/// </summary>
public struct CustomTouch
{
	public Vector2 position;
	public TouchPhase phase;
}
