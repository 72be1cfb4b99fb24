using UnityEngine;
using Quariro.Unity.Animations;
using Quariro.Unity.Ads;
using Quariro.BambooBattle.UI;
using Quariro.BambooBattle.UI.Dialog;
using Quariro.Unity;
using SimpleJSON;
using Quariro.BambooBattle.Cloud;

namespace Quariro.BambooBattle
{
  /// <summary>
  /// This component observe and control the game's life in local game mode.
  /// </summary>
  public class LocalGameLife : GameBehaviour
  {
    /// <summary>
    /// Watch video dialog UI.
    /// </summary>
    public GameObject WatchVideoDialog;

    public Quariro.Unity.Ads.AdsManagerV2 mAdsManager;

    private Quariro.Unity.Ads.AdsProvider.IAdsProvider mProvider;

    private bool mIsPaused = false;

    /// <summary>
    /// The LifeCount of Life animator.
    /// </summary>
    public Animator[] Lifes;

    /// <summary>
    /// The root LifeCount asset.
    /// </summary>
    public GameObject LifeBase;

    /// <summary>
    /// Reference animator for root LifeCount asset.
    /// </summary>
    public Animator LifeBaseAnimator;
    public  AnimatorEvent LifeBaseAnimatiorEvent;

    /// <summary>
    /// Count down UI.
    /// </summary>
    public Countdown CountdownInstance;

    /// <summary>
    /// Life LifeCount
    /// </summary>
    public int LifeCount = 3;

    /// <summary>
    /// Life event callback.
    /// </summary>
    /// <param name="b">If life > 0 returns true, otherwise return false</param>
    public delegate void OnLifeEventHandler(bool b);

    /// <summary>
    /// Occur when player's life changs.
    /// </summary>
    public event OnLifeEventHandler OnLifeEvent;

    protected override void ReadyStart()
    {
      if (Config.isLocalGameMode)
      {
        // The screen stays on during local play.
        Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

        LifeBase.SetActive(true);
        PickNextProvider();
      }
    }

    public void OnLocalPlayerEvent(JSONClass node)
    {
      int eventId = node[JSONShortKeys.NAME_EVENT_ID].AsInt;
      switch (eventId)
      {
        // Only the extend-life item is handled; it grants one extra life on top of the current
        // count.
        case Network.UserPlayerEvent.EVENT_USE_ITEM:
            int itemId = node[JSONShortKeys.NAME_ID].AsInt;
            switch (itemId)
            {
                case Item.TypeLocalExtendLife.ID:
                    LifeCount++;
                    ShowExtendLife();
                    break;
            }
            break;
      }
    }

    private void ShowCountdownFinished()
    {
      mIsPaused = false;
      if(OnLifeEvent != null){
        OnLifeEvent(true);
      }
    }

    /// <summary>
    /// Unsubscribes from mProvider, not from the argument, so it must run before mProvider is
    /// replaced.
    /// </summary>
    private void CleanEvent(Quariro.Unity.Ads.AdsProvider.IAdsProvider provider)
    {
      if (mProvider != null)
      {
        mProvider.AdsReady -= OnProviderReady;
        mProvider.AdsViewCompleted -= MAdsManager_OnAdsViewCompleted;
        mProvider.AdsLoadFailed -= OnProviderLoadFail;
        mProvider.AdsUserSkip -= MAdsManager_OnAdsViewCompleted;
        mProvider.AdsViewFailed -= MAdsManager_OnAdsViewCompleted;
      }
    }

    private void RegisterEvent(Quariro.Unity.Ads.AdsProvider.IAdsProvider provider)
    {
      if (provider != null)
      {
        provider.init();
        provider.AdsViewCompleted += MAdsManager_OnAdsViewCompleted;
        provider.AdsReady += OnProviderReady;
        provider.AdsLoadFailed += OnProviderLoadFail;
        provider.AdsUserSkip += MAdsManager_OnAdsViewCompleted;
        provider.AdsViewFailed += MAdsManager_OnAdsViewCompleted;
      }
    }

    private void PickNextProvider()
    {
      if (mAdsManager != null)
      {
        CleanEvent(mProvider);
        mProvider = mAdsManager.GetProvider(AdsHelper.AdsType.Reward);
        RegisterEvent(mProvider);
      }
    }

    /// <summary>
    /// A provider that fails to load is retired and the next one takes its place, with handlers
    /// moved across so none fire twice.
    /// </summary>
    private void OnProviderLoadFail()
    {
      CleanEvent(mProvider);
      mProvider = mAdsManager.RetireAndGetNextProvider(mProvider);
      RegisterEvent(mProvider);
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      CleanEvent(mProvider);
    }

    private void OnProviderReady()
    {
      
    }
    
    private void ShowExtendLife()
    {
      // From the "Normal" state the base plays "Extend"; from any other state it plays
      // "DoubleExtend".
      if (LifeBaseAnimator.GetCurrentAnimatorStateInfo(0).IsName("Normal"))
      {
        LifeBaseAnimator.PlayInFixedTime("Extend");
      }
      else
      {
        LifeBaseAnimator.PlayInFixedTime("DoubleExtend");
      }
    }

    /// <summary>
    /// Skip and view failure are wired to this same handler, so the player gets the life animation
    /// and countdown back whatever the outcome of the video.
    /// </summary>
    private void MAdsManager_OnAdsViewCompleted()
    {
      ShowExtendLife();
      CountdownInstance.ShowReadyGo(delegate(Countdown countdown) {
        ShowCountdownFinished();
      });
    }

    /// <summary>
    /// Start watch video.
    /// </summary>
    public void StartWatchVideo()
    {
      if(mProvider != null && mProvider.isReady){
        mProvider.ShowAds();
      }else if(OnLifeEvent != null){
        // In the editor, with no ad ready, the rewarded path is played out directly so the flow
        // can be tested.
        if(Application.isEditor)
        {
          ShowExtendLife();
          CountdownInstance.ShowReadyGo(delegate(Countdown countdown) {
            ShowCountdownFinished();
          });
        }
        else
        {
          OnLifeEvent(false);
        }
      }
    }

    /// <summary>
    /// Loses one LifeCount.
    /// </summary>
    public void LoseOneLife()
    {
      // Lives only change in local mode, and never while the watch-video dialog is open, so a hit
      // taken during the dialog costs nothing.
      if(Config.isLocalGameMode && !mIsPaused && LifeCount > 0){
        LifeCount--;

        // Hearts are killed from the end of the array backwards: with 3 Lifes, going from 3 to 2
        // plays "Dead" on index 0, from 2 to 1 on index 1, from 1 to 0 on index 2.
        Lifes[Lifes.Length - 1 - LifeCount].PlayInFixedTime("Dead");
        switch(LifeCount){
        case 0:
          if(OnLifeEvent != null)
          {
            OnLifeEvent(false);
          }
          break;
        // Dropping to one life offers a rewarded video, but only when an ad is already loaded or
        // in the editor; otherwise the round ends as if the last life were gone.
        case 1:
          if((mProvider != null && mProvider.isReady) || Application.isEditor){
            // The pause stays on until the ready-go countdown after the video finishes.
            mIsPaused = true;
            QuariroUtils.ShowDialog(WatchVideoDialog).GetComponent<WatchVideoController>().OnDialogEvent += (bool b) => {
              if(b){
                StartWatchVideo();
              }else{
                // The dialog handler calls OnLifeEvent without a null check, unlike the other
                // branches here.
                OnLifeEvent(false);
              }
            };
          }else  if(OnLifeEvent != null){
            OnLifeEvent(false);
          }
          break;
        default:
          if(OnLifeEvent != null){
            OnLifeEvent(true);
          }
          break;
        }
      }
    }

    /// <summary>
    /// Returns true if game paused, otherwise returns false.
    /// </summary>
    /// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
    public bool isPaused {
      get{
        return mIsPaused;
      }
    }
  }
}
