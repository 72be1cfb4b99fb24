// The start: plays Unity's part. Runs the frame loop, loads the first scene and, whenever a scene
// loads, builds that scene's objects (Scenes.Build). The game's own classes do all the rest.
using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = args.Length > 0 ? args[0] : "Home";
			float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10f;
			Start(scene);
			Host.RunSeconds(seconds);
			Debug.Log("Stopped in scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " after " + seconds + " s");
			return 0;
		}

		// A fresh world: no objects, no stored data, then the named scene.
		public static void Start(string scene)
		{
			Host.Reset();
			Parse.ParseClient.Reset();
			Host.SceneBuilder = Scenes.Build;
			Host.LoadScene(scene);
		}
	}
}
