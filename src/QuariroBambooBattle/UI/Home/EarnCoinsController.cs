/*
 * Switches the earn-coins animator to the highlighted one when coins are below DefaultCoin, which
 * is the same limit that disables the home page's Fight button.
 */
using UnityEngine;
using QuariroBambooBattle.UI.Home;

namespace QuariroBambooBattle.UI.Home
{
	public class EarnCoinsController : Quariro.BambooBattle.GameBehaviour
	{
		public Animator AnimatorInstance;
		public RuntimeAnimatorController HighlightedAnimatorController;

		override protected void ReadyStart() {
			if (mGameUser.coins < Quariro.BambooBattle.Config.DefaultCoin) {
				AnimatorInstance.runtimeAnimatorController = HighlightedAnimatorController;
			}
		}
	}
}
