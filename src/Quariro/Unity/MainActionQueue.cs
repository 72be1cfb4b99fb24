using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quariro.Unity
{
	/// <summary>
	/// Runs actions queued from any thread (task continuations, SDK callbacks) on the frame loop, in the order queued.
	/// Also serves as a coroutine host that outlives scene loads.
	/// </summary>
	public class MainActionQueue : MonoBehaviour
	{
		private readonly Queue<Action> mActions = new Queue<Action>();

		public void InvokeLater(Action action)
		{
			lock (mActions)
			{
				mActions.Enqueue(action);
			}
		}

		/// <summary>
		/// Runs what was queued before this frame; actions queued meanwhile wait for the next one. An action that
		/// throws leaves the rest queued.
		/// </summary>
		void Update()
		{
			int count;
			lock (mActions)
			{
				count = mActions.Count;
			}
			for (int i = 0; i < count; i++)
			{
				Action action;
				lock (mActions)
				{
					action = mActions.Dequeue();
				}
				action();
			}
		}
	}
}
