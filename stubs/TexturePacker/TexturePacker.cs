// Stand-in for the TexturePacker Unity kit (global namespace): sprite-sheet helpers that record which frame an object shows (no art here).
using System.Collections.Generic;
using UnityEngine;

// Shows one named frame of a sprite-sheet atlas on its object.
public class TPHelper : MonoBehaviour
{
	public string atlasPath;
	public string textureName;

	public void SwitchTexture(string name)
	{
		textureName = name;
		if (atlasPath != null)
		{
			TPackManager.loadedAtlases.Add(atlasPath);
		}
	}
}

// Cache of the atlases in use; emptied on every scene change.
public static class TPackManager
{
	public static readonly HashSet<string> loadedAtlases = new HashSet<string>();

	public static void clear()
	{
		loadedAtlases.Clear();
	}
}

// One frame of an atlas: its name and its area on the sheet.
public class TPFameInfo
{
	public string name;
	public Rect rect;
}
