/*
 * Base for page behaviours: on Start it passes the page name, taken from Name or else the concrete
 * class name, to GA.screen and GA.report, then runs GameBehaviour's Start.
 */
using UnityEngine;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Robot;
using Parse;
using System;
using Facebook.Unity;
using SimpleJSON;
using Quariro.BambooBattle.Network;
using UnityEngine.SceneManagement;

public abstract class PageController : GameBehaviour {
	public String Name;

	protected override void Start ()
	{
		string name = Name != null ? Name : GetType().Name;
		GA.screen (name);
		GA.report ("Page", "Start", name);
		base.Start();
	}
}
