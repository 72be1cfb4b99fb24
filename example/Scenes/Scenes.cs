// Scene set-up: what the Unity editor's scene files would hold, only the named and tagged objects,
// components and inspector fields that the game's code looks up. One Build<Scene> method a scene.
using System;
using System.Reflection;
using Quariro.BambooBattle.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		public static void Build(string scene)
		{
			MethodInfo build = typeof(Scenes).GetMethod("Build" + scene, BindingFlags.NonPublic | BindingFlags.Static);
			if (build == null)
			{
				Debug.Log("Scene " + scene + " has no objects here");
				return;
			}
			build.Invoke(null, null);
		}

		// A scene object, optionally under a parent and with a tag.
		public static GameObject Obj(string name, GameObject parent = null, string tag = null)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform);
			}
			if (tag != null)
			{
				go.tag = tag;
			}
			return go;
		}

		// A scene object with one component.
		public static T Obj<T>(string name, GameObject parent = null, string tag = null) where T : Component
		{
			return Obj(name, parent, tag).AddComponent<T>();
		}

		// A UI object (with a RectTransform), optionally inactive, with the component T.
		public static T Ui<T>(string name, GameObject parent, bool active = true) where T : Component
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<RectTransform>();
			go.SetActive(active);
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		// A button whose click calls the script's own handler, as its onClick would in Unity.
		public static Button UiButton(string name, GameObject parent, UnityAction click, bool active = true)
		{
			Button button = Ui<Button>(name, parent, active);
			button.onClick.AddListener(click);
			return button;
		}

		// Makes the object a button that loads the scene through its SceneLoader.
		public static void PageButton(GameObject go, string scene)
		{
			SceneLoader loader = go.AddComponent<SceneLoader>();
			loader.mSceneName = scene;
			go.AddComponent<Button>().onClick.AddListener(loader.LoadScene);
		}

		// The back key (Android's back button) leads Home.
		public static void BackKey(GameObject parent)
		{
			Obj<SceneLoader>("BackButton", parent).ListenBackKey = true;
		}
	}
}
