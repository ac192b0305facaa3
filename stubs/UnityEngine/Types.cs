// Stand-in for the Unity engine (not Unity's code): vectors, colours, maths, random numbers, time, logging,
// attributes, input, yield instructions and scene loading.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		// Equal within a small tolerance, as in Unity.
		public static bool operator ==(Vector2 a, Vector2 b) { return (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override bool Equals(object other) { return other is Vector2 v && x == v.x && y == v.y; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2; }
		public override string ToString() { return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ")"; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString() { return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")"; }
	}

	// Holds its rotation as Euler angles; nothing here turns a sprite.
	public struct Quaternion {
		internal Vector3 euler;
		public static Quaternion identity { get { return new Quaternion(); } }
		public Vector3 eulerAngles { get { return euler; } }
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public struct Bounds {
		public Vector3 size;
	}

	public static class Mathf {
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Clamp01(float value) { return Math.Max(0f, Math.Min(1f, value)); }
		public static float Log(float f, float p) { return (float)Math.Log(f, p); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
	}

	public static class Random {
		static System.Random _random = new System.Random();
		public static void InitState(int seed) { _random = new System.Random(seed); }
		// The maximum is excluded for ints and included for floats, as in Unity.
		public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
	}

	public static class Time {
		public static float deltaTime { get { return Engine.DeltaTime; } }
	}

	public static class Debug {
		/// <summary>
		/// Writes to standard error rather than to Unity's console or player log; LogError only
		/// adds a prefix.
		/// </summary>
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class Application {
		/// <summary>
		/// Only sets a flag, unlike Unity, which closes the player; Host then stops stepping frames
		/// and reading console commands.
		/// </summary>
		public static void Quit() { Engine.quit = true; }
	}

	public struct LayerMask {
		public static int NameToLayer(string layerName) { return Array.IndexOf(Engine.layers, layerName); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute {
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute {
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
	// AddComponent adds the required component first when the object lacks it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public enum KeyCode { Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9 }

	public static class Input {
		/// <summary>
		/// An axis name that is not set gives 0, unlike Unity, which throws an ArgumentException
		/// for an axis that is not set up.
		/// </summary>
		public static float GetAxisRaw(string axisName) { return Engine.axes.TryGetValue(axisName, out float v) ? v : 0; }
		public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }
	}

	public sealed class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame { }

	public class AsyncOperation {
		internal string scene;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation = true;
	}
}

namespace UnityEngine.SceneManagement {
	// A scene loads at the start of the next frame; an asynchronous load waits at 0.9 for activation.
	public static class SceneManager {
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
		public static AsyncOperation LoadSceneAsync(string sceneName) {
			return Engine.pendingOperation = new AsyncOperation { scene = sceneName };
		}
	}
}
