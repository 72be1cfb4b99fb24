/*
 * Shared base for ad provider components. It exposes five parameterless events and protected
 * raisers that subclasses call as SDK callbacks arrive. Subclasses must supply init, provider,
 * isReady, ShowAds and type. OnDestroy drops all subscribers, so subclasses that override it
 * should call the base version.
 */
using UnityEngine;

namespace Quariro.Unity.Ads.AdsProvider
{
    public abstract class AdsProviderBase : MonoBehaviour, IAdsProvider
    {
        #region Events
        public event AdsHelper.AdsEventHandler AdsReady;
        public event AdsHelper.AdsEventHandler AdsLoadFailed;
        public event AdsHelper.AdsEventHandler AdsViewCompleted;
        public event AdsHelper.AdsEventHandler AdsUserSkip;
        public event AdsHelper.AdsEventHandler AdsViewFailed;
        #endregion

        #region Events Trigger
        protected void OnAdsReady()
        {
            // This check is needed because raising an event with no subscribers would throw a
            // NullReferenceException.
            if (AdsReady != null)
            {
                AdsReady();
            }
        }

        protected void OnAdsLoadFailed()
        {
            if (AdsLoadFailed != null)
            {
                AdsLoadFailed();
            }
        }

        protected void OnAdsViewCompleted()
        {
            if (AdsViewCompleted != null)
            {
                AdsViewCompleted();
            }
        }

        protected void OnAdsUserSkip()
        {
            if (AdsUserSkip != null)
            {
                AdsUserSkip();
            }
        }

        protected void OnAdsViewFailed()
        {
            if (AdsViewFailed != null)
            {
                AdsViewFailed();
            }
        }
        #endregion





        #region IAdsProvider

        public virtual bool isEnable()
        {
            // The default is false, so a subclass that does not override this reports itself as
            // disabled.
            return false;
        }

        public virtual void OnDestroy()
        {
            // Clearing every event drops the references to listeners once the component is
            // destroyed.
            AdsReady = null;
            AdsLoadFailed = null;
            AdsViewCompleted = null;
            AdsUserSkip = null;
            AdsViewFailed = null;
        }

        public abstract void init();
        public abstract string provider { get; }

        public abstract bool isReady { get; }

        public abstract void ShowAds();
        public abstract AdsHelper.AdsType type { get; }
        #endregion
    }
}
