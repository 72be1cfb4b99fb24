/*
 * Pairs a scene name with a priority drawn once from Unity's Random.value, which lies between 0
 * and 1 inclusive, and fixed afterwards.
 */
using UnityEngine;
using Quariro.BambooBattle.Network;
namespace Quariro.BambooBattle.Network {
	public class Scene{
		
		private string mSceneName;
		private float mPriority;


		public Scene(string name)
		{
			mSceneName = name;
			mPriority = Random.value;
		}




		public string name
		{
			get { return this.mSceneName;}
		}

		public float priority
		{
			get{ return this.mPriority;}
		}
	}
}
