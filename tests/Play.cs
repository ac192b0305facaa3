using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, as in Unity: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts each test as Unity enters play mode: a fresh engine and the project's static fields at their first
// values (a domain reload), then the scenes of example/ as the program joins them.
static class Play {
	public static void Start(string scene, int seed = 1) {
		Scenes.Register ();
		Host.Reset ();
		foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)) {
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (f.IsLiteral || f.IsInitOnly) { continue; }
				object value = f.GetValue (null);
				if (value is IList list) { list.Clear (); }
				else if (value is IDictionary map) { map.Clear (); }
				else { f.SetValue (null, f.FieldType.IsValueType ? Activator.CreateInstance (f.FieldType) : null); }
			}
		}
		UnityEngine.Random.InitState (seed);
		Host.Start (scene);
	}

	// A new game on floor 1, waiting for the player; with an empty floor, no walls or food.
	public static Unit Game(bool empty = true) {
		Start ("Game");
		Host.Idle ();
		if (empty) {
			Wall.Manager.RemoveAll ();
			Item.Manager.RemoveAll ();
		}
		return GameManager.playerUnit;
	}

	public static Unit Enemy(string name, float x, float y) {
		Unit unit = UnitManager.Create (Unit.uParty.Enemy, name, x, y);
		unit.Condition = Unit.uCondition.Nomal;
		Host.Step ();
		return unit;
	}

	public static void Key(KeyCode key) {
		Host.Hold (key);
		Host.Idle ();
	}

	public static void Arrow(string axis, int value) {
		Host.Hold (axis, value);
		Host.Idle ();
	}

	public static string Text(string name) {
		return GameObject.Find (name).GetComponent<Text> ().text;
	}

	public static Image Fade() {
		return GameObject.Find ("HideScreen").GetComponent<Image> ();
	}

	// Runs act with the data files beside the built program rewritten to other line endings, then puts them back.
	public static void WithData(string newline, Action act) {
		string[] files = Directory.GetFiles (Path.Combine (AppContext.BaseDirectory, "Resources", "Data"));
		string[] texts = files.Select (File.ReadAllText).ToArray ();
		try {
			for (int i = 0; i < files.Length; i++) { File.WriteAllText (files [i], texts [i].Replace ("\n", newline)); }
			act ();
		} finally {
			for (int i = 0; i < files.Length; i++) { File.WriteAllText (files [i], texts [i]); }
		}
	}

	public static Vector2 At(Component c) {
		return c.transform.position;
	}
}
