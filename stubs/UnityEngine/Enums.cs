// Stand-in for the engine's enums (space, touch phase, clear flags, message options, texture format and filter).
namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum TextureFormat { ARGB32 = 5 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
}
