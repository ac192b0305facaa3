// Stand-in for the Unity engine (not Unity's code): the host's controls (scenes, prefabs, project settings,
// frames, input), the text screen that stands in for the renderer, and the console player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine {
	public static class Host {
		const string LETTERS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		static readonly Dictionary<string, char> letters = new Dictionary<string, char>();

		// The project's settings: layer names by number, tags, and sorting layers from back to front.
		public static string[] Layers { get { return Engine.layers; } }
		public static List<string> Tags { get { return Engine.tags; } }
		public static List<string> SortingLayers { get { return Engine.sortingLayers; } }

		// A scene is the code that builds it; its build index is the order of registration.
		public static void AddScene(string name, Action build) {
			Engine.scenes[name] = build;
			Engine.sceneOrder.Add(name);
		}

		// A prefab asset: it gets no messages and outlives scene loads; with a path, Resources loads it.
		public static GameObject Prefab(string path, Func<GameObject> build) {
			Engine.buildingAsset = true;
			GameObject prefab;
			try { prefab = build(); } finally { Engine.buildingAsset = false; }
			if (path != null) { Resources.prefabs[path] = prefab; }
			return prefab;
		}

		public static string Scene { get { return Engine.scene; } }
		public static bool Quit { get { return Engine.quit; } }
		public static List<string> Sounds { get { return Engine.sounds; } }
		public static string BGM {
			get {
				AudioSource playing = Object.FindObjectsOfType<AudioSource>().FirstOrDefault(a => a.loop && a.isPlaying);
				return playing == null ? null : playing.clip.name;
			}
		}

		public static void Start(string scene) { Engine.Load(scene); }
		public static void Reset() { Engine.Reset(); }

		public static void Step(int frames = 1) {
			for (int i = 0; i < frames && !Engine.quit; i++) { Engine.Step(); }
		}
		public static void Run(float seconds) { Step((int)Math.Round(seconds / Engine.DeltaTime)); }

		// Runs frames until nothing has waited for ten frames in a row (two minutes at the most).
		public static void Idle() {
			for (int calm = 0, i = 0; calm < 10 && i < 3600 && !Engine.quit; i++) {
				Engine.Step();
				calm = Engine.Waiting ? 0 : calm + 1;
			}
		}

		// A key or an axis is held for one frame.
		public static void Hold(KeyCode key) {
			Engine.keys.Add(key);
			Step();
			Engine.keys.Clear();
		}
		public static void Hold(string axis, float value) {
			Engine.axes[axis] = value;
			Step();
			Engine.axes.Clear();
		}

		public static bool Click(string buttonName) {
			Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.enabled && b.name == buttonName);
			if (button == null) { return false; }
			button.onClick.Invoke();
			return true;
		}

		//---------------------------------------------------------------- the text screen

		public static string Render() {
			StringBuilder screen = new StringBuilder();
			screen.AppendLine("=== " + Engine.scene + " ===");
			screen.AppendLine("BGM: " + (BGM ?? "-") + "   SE: " + string.Join(", ", Engine.sounds));
			Engine.sounds.Clear();

			Dictionary<(int, int), SpriteRenderer> cells = new Dictionary<(int, int), SpriteRenderer>();
			foreach (SpriteRenderer r in Object.FindObjectsOfType<SpriteRenderer>()) {
				if (r.sprite == null) { continue; }
				Vector3 p = r.transform.position;
				(int, int) cell = ((int)Math.Round(p.x), (int)Math.Round(p.y));
				if (!cells.TryGetValue(cell, out SpriteRenderer top) || Depth(r).CompareTo(Depth(top)) > 0) { cells[cell] = r; }
			}
			if (cells.Count > 0) {
				int minX = cells.Keys.Min(c => c.Item1), maxX = cells.Keys.Max(c => c.Item1);
				int minY = cells.Keys.Min(c => c.Item2), maxY = cells.Keys.Max(c => c.Item2);
				SortedSet<string> shown = new SortedSet<string>(StringComparer.Ordinal);
				for (int y = maxY; y >= minY; y--) {
					screen.Append(y.ToString().PadLeft(3) + " ");
					for (int x = minX; x <= maxX; x++) {
						if (!cells.TryGetValue((x, y), out SpriteRenderer r)) { screen.Append(' '); continue; }
						screen.Append(Letter(r.sprite.name));
						shown.Add(Letter(r.sprite.name) + "=" + r.sprite.name);
					}
					screen.AppendLine();
				}
				screen.AppendLine("    x from " + minX + "; " + string.Join(" ", shown));
			}

			foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null || c.transform.parent.gameObject.GetComponent<Canvas>() == null).OrderBy(c => c.sortingOrder)) {
				Draw(canvas.gameObject, screen);
			}
			return screen.ToString();
		}

		static (int, int, int) Depth(SpriteRenderer r) {
			return (Engine.sortingLayers.IndexOf(r.sortingLayerName), r.sortingOrder, r.go.order);
		}

		static char Letter(string spriteName) {
			if (!letters.TryGetValue(spriteName, out char letter)) {
				string wanted = new string(spriteName.Where(c => LETTERS.Contains(c)).ToArray()) + LETTERS;
				letter = letters[spriteName] = wanted.FirstOrDefault(c => !letters.ContainsValue(c), '?');
			}
			return letter;
		}

		static void Draw(GameObject go, StringBuilder screen) {
			if (!go.activeInHierarchy) { return; }
			foreach (Component c in go.components) {
				if (c is Text text && text.enabled && text.text != "") { screen.AppendLine("  " + go.name + ": " + text.text); }
				if (c is Slider slider) { screen.AppendLine("  " + go.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture)); }
				if (c is Button) { screen.AppendLine("  [" + go.name + "]"); }
				if (c is Image image && image.enabled && go.GetComponent<Canvas>() != null) {
					Color k = image.color;
					screen.AppendLine("  fade: " + (k.r + k.g + k.b > 1.5f ? "white " : "black ") + Math.Round(k.a * 100) + "%");
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) { Draw(child.gameObject, screen); }
		}

		//---------------------------------------------------------------- the console player

		public static void Play(TextReader input, TextWriter output, string firstScene) {
			Start(firstScene);
			Step();
			output.Write(Render());
			Idle();
			output.Write(Render());
			string line;
			while (!Engine.quit && (line = input.ReadLine()) != null) {
				string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) { continue; }
				string word = words[0], rest = words.Length > 1 ? words[1].Trim() : "";
				if (word == "quit") { return; }
				if (word == "left" || word == "right") {
					Hold("Horizontal", word == "left" ? -1 : 1);
				} else if (word == "up" || word == "down") {
					Hold("Vertical", word == "down" ? -1 : 1);
				} else if (word.Length == 1 && word[0] >= '1' && word[0] <= '9') {
					Hold(KeyCode.Keypad0 + (word[0] - '0'));
				} else if (word == "click") {
					if (!Click(rest)) { output.WriteLine("no button " + rest); continue; }
				} else if (word == "wait" && float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
					Run(seconds);
				} else {
					output.WriteLine("? left right up down | 1-9 | click NAME | wait SECONDS | quit");
					continue;
				}
				Idle();
				output.Write(Render());
			}
		}
	}
}
