/*
 * Defers, through the action queue, two steps: removing the object tagged "AdvertisementMask" if
 * there is one, then destroying the PowerUI interface.
 */
using UnityEngine;
using Quariro.BambooBattle;
using Quariro.Unity;
using System;

public static class FrogUNitroUtils
{
	public static void CloseWindow()
	{
		Utils.GetActionQueue().InvokeLater(() =>
			{

				GameObject maskObject = 
					GameObject.FindGameObjectWithTag("AdvertisementMask");

				if (maskObject != null)
				{
					UnityEngine.Object.Destroy(maskObject);
				}

				PowerUI.UI.Destroy();
			});	
	}
}
