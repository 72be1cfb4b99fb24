/*
 * Holds the ad kinds that providers are grouped by, and the parameterless delegate used for every
 * provider event.
 */
#region

using UnityEngine;
using Quariro.Unity.Ads.AdsProvider;

#endregion





namespace Quariro.Unity.Ads
{
    public class AdsHelper
    {
        public enum AdsType
        {
            Interstitial,
            Reward,
            Banner,
        }

        #region Delegate

        public delegate void AdsEventHandler();

        #endregion
    }
}
