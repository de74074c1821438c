// Stand-in for the engine's built-in components (headless: no rendering, no sound): Camera, Light, AudioSource, Canvas and others.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		// The first enabled camera on an active object tagged "MainCamera", else the first enabled camera on an active object.
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (var go in Headless.objects)
				{
					if (go.destroyed || !go.activeInHierarchy) continue;
					var cam = go.GetComponent<Camera>();
					if (cam is null || !cam.enabled) continue;
					if (go.tag == "MainCamera") return cam;
					any ??= cam;
				}
				return any;
			}
		}

		// Screen (0,0) is the bottom-left corner; the ray starts at the camera's position.
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float w = pixelWidth, h = pixelHeight, tan = Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2);
			var dir = new Vector3((pos.x / w * 2 - 1) * tan * (w / h), (pos.y / h * 2 - 1) * tan, 1);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour { }
	public class FlareLayer : Behaviour { }

	public class LensFlare : Behaviour
	{
		public float brightness { get; set; } = 1f;
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public class Renderer : Component
	{
		public Material material { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
		public Camera worldCamera { get; set; }
	}
}
