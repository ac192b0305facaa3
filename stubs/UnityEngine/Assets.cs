// Stand-in for the Unity engine (not Unity's code): Resources and its assets, sprites, colliders and the
// 2D physics queries, and an audio device that records what plays instead of sounding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	// Size from the PNG header, at 100 pixels per unit.
	public class Sprite : Object {
		public Bounds bounds { get; internal set; }
		public float pixelsPerUnit { get { return 100; } }
	}

	public class AudioClip : Object { }

	// Reads the Resources folder beside the built program, and the prefabs that the host registers.
	public static class Resources {
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		static string Extension(Type type) {
			return type == typeof(TextAsset) ? ".txt" : type == typeof(Sprite) ? ".png" : type == typeof(AudioClip) ? ".wav" : "";
		}

		public static T Load<T>(string path) where T : Object {
			if (prefabs.TryGetValue(path, out GameObject prefab)) { return prefab as T ?? prefab.GetComponent<T>(); }
			string file = Path.Combine(folder, path + Extension(typeof(T)));
			if (!loaded.TryGetValue(file, out Object asset)) {
				if (Extension(typeof(T)) == "" || !File.Exists(file)) { return null; }
				asset = Read(typeof(T), file);
				asset.name = Path.GetFileNameWithoutExtension(file);
				loaded[file] = asset;
			}
			return asset as T;
		}

		static Object Read(Type type, string file) {
			if (type == typeof(TextAsset)) { return new TextAsset { text = File.ReadAllText(file) }; }
			if (type == typeof(AudioClip)) { return new AudioClip(); }
			byte[] png = File.ReadAllBytes(file);
			int width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
			int height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
			return new Sprite { bounds = new Bounds { size = new Vector3(width / 100f, height / 100f, 0) } };
		}

		// A folder gives everything in it and below it; a file gives itself.
		public static T[] LoadAll<T>(string path) where T : Object {
			List<T> all = new List<T>();
			foreach (string key in prefabs.Keys.Where(k => k.StartsWith(path + "/")).ToList()) {
				if (Load<T>(key) is T found) { all.Add(found); }
			}
			string dir = Path.Combine(folder, path), ext = Extension(typeof(T));
			if (ext != "" && Directory.Exists(dir)) {
				foreach (string file in Directory.GetFiles(dir, "*" + ext, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
					string relative = Path.GetRelativePath(folder, file).Replace('\\', '/');
					all.Add(Load<T>(relative.Substring(0, relative.Length - ext.Length)));
				}
			} else if (Load<T>(path) is T single) {
				all.Add(single);
			}
			return all.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) {
			foreach (string key in loaded.Keys.ToList()) {
				if (ReferenceEquals(loaded[key], assetToUnload)) { loaded.Remove(key); }
			}
		}
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color = Color.white;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	// Both queries look for overlaps at one place: the game casts with start equal to end and with distance 0.
	public static class Physics2D {
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) {
			return Overlap(start, Vector2.zero, layerMask);
		}
		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask) {
			return Overlap(origin, size, layerMask);
		}
		static RaycastHit2D Overlap(Vector2 point, Vector2 size, int layerMask) {
			foreach (BoxCollider2D c in Engine.Colliders()) {
				if ((layerMask & 1 << c.go.layer) != 0 && Engine.Overlap(point, size, c.transform.position, c.size)) {
					return new RaycastHit2D { collider = c };
				}
			}
			return new RaycastHit2D();
		}
	}

	// The audio device: a clip that plays once is written to the host's list of sounds; a looping one
	// stays playing until it is stopped or replaced.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = clip != null;
			if (isPlaying && !loop) { Engine.sounds.Add(clip.name); }
		}
		public void PlayOneShot(AudioClip oneShot) {
			if (oneShot != null) { Engine.sounds.Add(oneShot.name); }
		}
	}
}
