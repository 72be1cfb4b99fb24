/*
 * Moves a UI marker that shows the opponent frog's progress. ReadyStart reads the world bounds
 * from the End, Left and Right objects and the UI bounds from RemoteFrogEnd and RemoteFrogRight.
 * OnRemotePositionUpdated maps each world position it receives to a target anchored position, and
 * ReadyUpdate eases the marker toward that target every frame. Positions come either from the
 * remote player's callback, registered in MatchDone, or directly from the push robot.
 */
using UnityEngine;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Network;
using SimpleJSON;
using UnityEngine.UI;

namespace Quariro.BambooBattle.Push
{
    public class RemotePlayerScoreController : MultiPlayerBehaviour
    {
        RectTransform mTransform = new RectTransform();
        Vector2 mTargetPos = new Vector2();
        float mUIRightX;
        float mUILeftX;
        Vector2 mInitialPos = new Vector2();
        float mEndY;
        float mEndZ;
        float mLeftX;
        float mRightX;

        public Vector3 FrogStartPosition = new Vector3(0, 0, -1);
        
        protected override void ReadyStart()
        {
            mTransform = GetComponent<RectTransform>();

            mEndZ = GameObject.Find("End").transform.position.z;
            mLeftX = GameObject.Find("Left").transform.position.x;
            mRightX = GameObject.Find("Right").transform.position.x;

            mEndY = GameObject.Find("RemoteFrogEnd").GetComponent<RectTransform>().anchoredPosition.y;
            mUIRightX = GameObject.Find("RemoteFrogRight").GetComponent<RectTransform>().anchoredPosition.x;
            
            mTargetPos = mInitialPos = mTransform.anchoredPosition;
            // The left UI edge mirrors the right edge around the start x; e.g. a start x of 0 and
            // a right x of 100 give a left x of -100.
            mUILeftX = mInitialPos.x - (mUIRightX - mInitialPos.x);
        }

        public void MatchDone()
        {
            if(Utils.GetRemoteGamePlayer() != null)
                Utils.GetRemoteGamePlayer().RegisterRemoteEventCallback(UserPlayerEvent.EVENT_UPDATE_POSITION,
                                                                    OnRemotePositionUpdated);
        }

        protected override void ReadyUpdate()
        {
            // The lerp fraction is frame time over the event interval, so each frame covers that
            // share of the remaining gap and the marker roughly catches up within one interval.
            mTransform.anchoredPosition = Vector2.Lerp(mTransform.anchoredPosition, mTargetPos, Time.deltaTime / Config.REAL_TIME_EVENT_INTERVAL);
        }
        
        void Reset()
        {
            mTargetPos = mInitialPos;
            mTransform.anchoredPosition = mTargetPos;
        }

        public void OnRemotePositionUpdated(JSONClass node)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            // A reset event puts the marker back at its start at once.
            if (node["reset"] != null && node["reset"].AsBool)
            {
                Reset();
            }
            else
            {
                var remotePosition = new Vector3(node["x"].AsFloat, node["y"].AsFloat, node["z"].AsFloat);
                var deltaY = mEndY - mInitialPos.y;
                var deltaX = mUIRightX - mUILeftX;

                // z is clamped only from below, while x is kept between the Left and Right
                // markers.
                if (remotePosition.z < FrogStartPosition.z)
                {
                    remotePosition.z = FrogStartPosition.z;
                }
                
                if (remotePosition.x < mLeftX)
                {
                    remotePosition.x = mLeftX;
                }
                if (remotePosition.x > mRightX)
                {
                    remotePosition.x = mRightX;
                }

                // e.g. with a start z of -1 and End at z 9, a frog at z 4 gives a progress of 0.5,
                // so the marker's target y is halfway to RemoteFrogEnd.
                var progress = (remotePosition.z - FrogStartPosition.z) / (mEndZ - FrogStartPosition.z);
                var gameXProgress = (remotePosition.x - mLeftX) / (mRightX - mLeftX);

                mTargetPos.y = progress * deltaY + mInitialPos.y;
                mTargetPos.x = gameXProgress * deltaX + mUILeftX;

                // A target behind the marker means a new frog has started, so the marker snaps
                // back instead of sliding.
                if (mTargetPos.y < mTransform.anchoredPosition.y) //Frog moves back
                {
                    Reset();
                }
            }
        }
    }
}
