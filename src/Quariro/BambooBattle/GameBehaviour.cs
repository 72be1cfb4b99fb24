/*
 * Base for scene scripts that need the game user. Start launches a coroutine that fetches the
 * GameUser, loads the message bundle, registers OnLogin and sets mStarted. From then on, Update
 * forwards each frame to ReadyUpdate, while ReadyStart runs from the login callback. Subclasses
 * that override Start, Update or OnDestroy must call the base version, or this chain breaks.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.Unity;
using Quariro.Unity.Localization;
using System.Collections;
using UnityEngine;

namespace Quariro.BambooBattle
{
    public abstract class GameBehaviour : MonoBehaviour
    {
        protected MessageBundle mMessageBundle;
        protected GameUser mGameUser;
        private bool mStarted = false;

        protected virtual void Awake()
        {
        }
        protected virtual void Start()
        {
            StartCoroutine(DelayStartImpl());
        }
        protected virtual void Update()
        {
            if (mStarted)
            {
                ReadyUpdate();
            }
        }
        private void OnLogin(GameUser user)
        {
            ReadyStart();
        }
        private IEnumerator DelayStartImpl()
        {
            mGameUser = Utils.GetGameUser();
            // There is only one retry, one frame later; a second miss logs an error, and
            // ReadyUpdate and ReadyStart never run.
            if (mGameUser == null)
            {
                yield return 0;
                mGameUser = Utils.GetGameUser();
            }
            if (mGameUser != null)
            {
                mMessageBundle = QuariroUtils.GetMessageBundle();
                mGameUser.AddOnLoginCallback(OnLogin);
                // This flag is set before any login callback fires, so ReadyUpdate is not held
                // back until ReadyStart.
                mStarted = true;
            }
            else
            {
                Debug.LogError("Fail to get GameUser component");
            }
            
        }
        protected virtual void OnDestroy()
        {
            if (mGameUser != null)
            {
                mGameUser.RemoveOnLoginCallback(OnLogin);
            }

        }
        protected virtual void ReadyUpdate()
        {
        }
        protected abstract void ReadyStart();
    }
}
