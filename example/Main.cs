// The host's start, in Unity's place: registers the project's settings, prefabs and scenes, then plays the
// game on the console from scene Loading.
using System;
using UnityEngine;

public static class Program {
	public static void Main() {
		Scenes.Register ();
		Host.Play (Console.In, Console.Out, "Loading");
	}
}
