// Stand-in for UnityEngine: assets (sprites, textures, audio clips, materials, animator controllers, scriptable objects) and Resources.Load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D()
		{
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
		}
	}

	public sealed class AudioClip : Object
	{
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class RuntimeAnimatorController : Object
	{
	}

	// Loads by path: (a) objects registered with Add (prefabs such as "UI/Toast"); (b) <repo>/Resources/<path>.json
	// read into T; (c) a blank placeholder for art and sound; (d) otherwise null.
	public static class Resources
	{
		static readonly Dictionary<string, Object> sRegistered = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> sLoaded = new Dictionary<(string, Type), Object>();
		static readonly JsonSerializerOptions sJson = new JsonSerializerOptions { IncludeFields = true };
		static readonly Type[] sPlaceholderTypes = { typeof(Sprite), typeof(Texture), typeof(Texture2D), typeof(AudioClip), typeof(Material), typeof(RuntimeAnimatorController) };
		static string sRoot;

		public static void Add(string path, Object obj)
		{
			sRegistered[path] = obj;
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path) => Load(path, typeof(Object));

		public static Object Load(string path, Type type)
		{
			if (sRegistered.TryGetValue(path, out Object registered) && type.IsInstanceOfType(registered))
			{
				return registered;
			}
			if (sLoaded.TryGetValue((path, type), out Object loaded))
			{
				return loaded;
			}
			Object result = null;
			string file = FindRoot() == null ? null : Path.Combine(sRoot, "Resources", path + ".json");
			if (file != null && File.Exists(file) && type != typeof(Object))
			{
				result = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), type, sJson);
			}
			else if (Array.IndexOf(sPlaceholderTypes, type) >= 0)
			{
				result = (Object)Activator.CreateInstance(type);
			}
			if (result != null)
			{
				result.name = path.Substring(path.LastIndexOf('/') + 1);
				sLoaded[(path, type)] = result;
			}
			return result;
		}

		// The repository root is the first folder up from the working or program directory (or, for a build put
		// elsewhere, this source file) holding Resources/ and Game.csproj.
		static string FindRoot([CallerFilePath] string source = "")
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(source) })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); sRoot == null && dir != null; dir = dir.Parent)
				{
					if (Directory.Exists(Path.Combine(dir.FullName, "Resources")) && File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
					{
						sRoot = dir.FullName;
					}
				}
			}
			return sRoot;
		}
	}
}
