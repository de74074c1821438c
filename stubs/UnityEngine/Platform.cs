// Stand-in for the engine's device and platform services: Input, Screen, SystemInfo, Debug, Application, Handheld, RenderSettings, Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
	}

	public static class Input
	{
		static Touch[] current = new Touch[0], pending = new Touch[0];
		static HashSet<string> keys = new HashSet<string>(), pendingKeys = new HashSet<string>();

		public static Touch[] touches => (Touch[])current.Clone();
		/// <summary>
		/// Always the origin here, whereas Unity reports where the mouse pointer is.
		/// </summary>
		public static Vector3 mousePosition => Vector3.zero;
		public static Gyroscope gyro { get; private set; } = new Gyroscope();
		public static bool GetKeyDown(string name) => keys.Contains(name);

		// Host side: input for the next frame only (touches, key downs).
		public static void SetTouches(params Touch[] touches) { pending = touches ?? new Touch[0]; }
		public static void SetKeyDown(string key) { pendingKeys.Add(key); }

		internal static void BeginFrame()
		{
			current = pending; pending = new Touch[0];
			keys = pendingKeys; pendingKeys = new HashSet<string>();
		}

		internal static void EndFrame() { current = new Touch[0]; keys.Clear(); }

		internal static void ResetAll()
		{
			current = new Touch[0]; pending = new Touch[0]; keys.Clear(); pendingKeys.Clear();
			gyro = new Gyroscope();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed defaults that the host may overwrite; in Unity they are read-only and
		/// describe the real display.
		/// </summary>
		public static int width { get; set; } = 1334;
		public static int height { get; set; } = 750;
		public static float dpi { get; set; } = 326;
	}

	public static class SystemInfo
	{
		public static bool supportsGyroscope { get; set; }
		public static string deviceUniqueIdentifier { get; set; } = DefaultDeviceId();

		// Stable per machine, like a device's own identifier; DEVICE_ID or the host may set another.
		internal static string DefaultDeviceId() => Environment.GetEnvironmentVariable("DEVICE_ID") ??
			Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
	}

	public static class Debug
	{
		/// <summary>
		/// Messages reach standard error only when ENGINE_LOG is 1, whereas Unity always writes
		/// them to its console and log.
		/// </summary>
		static readonly bool echo = Environment.GetEnvironmentVariable("ENGINE_LOG") == "1";
		public static bool isDebugBuild { get; set; } = DebugFromEnvironment();
		internal static bool DebugFromEnvironment() => Environment.GetEnvironmentVariable("DEBUG_BUILD") == "1";

		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message)
		{
			Headless.ErrorLog.Add(message?.ToString() ?? "Null");
			Write("Error: ", message);
		}

		static void Write(string prefix, object message)
		{
			if (echo) Console.Error.WriteLine(prefix + (message?.ToString() ?? "Null"));
		}
	}

	public static class Application
	{
		public static bool isEditor { get; set; }
		/// <summary>
		/// Records the URL instead of opening it, and Vibrate below only counts calls.
		/// </summary>
		public static void OpenURL(string url) => Headless.OpenedURLs.Add(url);
	}

	public static class Handheld
	{
		public static void Vibrate() => Headless.Vibrations++;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		/// <summary>
		/// Only an object registered under that exact path is returned, as that same instance,
		/// where Unity loads assets from Resources folders.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance) =>
			registered.TryGetValue(path, out var a) && !(a is null) && systemTypeInstance.IsInstanceOfType(a) ? a : null;
	}
}
