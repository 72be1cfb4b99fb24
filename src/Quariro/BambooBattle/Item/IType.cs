using System;
using UnityEngine;

namespace Quariro.BambooBattle.Item
{
	/// <summary>
	/// An item kind (ids 1-11, see Type*.cs). Comparable by priority, so a list of types sorts into
	/// a random order after ChangePriority.
	/// </summary>
	public interface IType : IComparable<IType>
	{
		int id { get; }
		int price { get; }
		string descriptionKey { get; }
		bool isPositive { get; }
		bool isForLocalGameOnly { get; }
		float priority { get; }
		Sprite icon { get; }
		float duration { get; }
		bool IsGameCompatible(string name);
		void ChangePriority();
	}
}
