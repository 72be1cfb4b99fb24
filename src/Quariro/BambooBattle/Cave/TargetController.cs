/*
 * Drives one target in the cave mini-game. Start tilts the "ImageContainer" to 90 degrees on x.
 * Update then eases that angle each frame toward mTargetAngle, which stays 0 until Down sets it to
 * 90. SetParameter must run before Hit, because it supplies the hit count, id, score and life
 * tracker. Every hit that lands fades in the "Bom" material. The hit that brings the count to zero
 * reports or scores the target, plays a clip and calls Destroy. Update removes the GameObject once
 * the image is back near 90 degrees.
 */
using Quariro.Unity;
using Quariro.Unity.Animation;
using UnityEngine;

using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle.Cave {
    public class TargetController : MonoBehaviour {
        public delegate void OnTargetDownHandler(int id);

        /// <summary>
        /// Smoothing time handed to SmoothDampAngle; the bomb fade in ShowBom also uses half of it.
        /// </summary>
        public float RotationTime = 0.125f;

        /// <summary>
        /// When anything is subscribed, Hit no longer sends the select event to the master player,
        /// and Destroy calls this with the target id.
        /// </summary>
        public event OnTargetDownHandler CustomizedOnTargetDown;

        private float mStartTime;
        /// <summary>
        /// Carries the angular speed that SmoothDampAngle reads and updates by ref from one frame
        /// to the next.
        /// </summary>
        private float mRotationAcce;
        private UnityEngine.Material mBomMatrial;
        /// <summary>
        /// Hits still needed; zero or less means isDown is true and Hit does nothing.
        /// </summary>
        private int mHitCount;
        private int mId;
        private float mTargetAngle;
        private bool mDestroyed;
        private FadeInOut mLastBomEffect;
        /// <summary>
        /// Value given by SetParameter; a negative value overrides the time-based score in Hit, and
        /// its sign picks the clip.
        /// </summary>
        private int mScore;
        private Quariro.Unity.Audio.AudioEffectPlayer mAudioEffectPlayer;
        private Transform mImageTransform;
        private LocalGameLife mLocalGameLife;

		public AudioClip PositiveClip;
		public AudioClip NegativeClip;

        protected void Start() {
            mImageTransform = QuariroUtils.FindDescendant(gameObject, "ImageContainer").transform;
            Quaternion rot = mImageTransform.localRotation;
            Vector3 rot_e = rot.eulerAngles;
            // Reaction time in Hit is measured from this moment.
            mStartTime = Time.fixedTime;
            rot_e.x = 90f;
            rot.eulerAngles = rot_e;
            mImageTransform.localRotation = rot;
            mBomMatrial = QuariroUtils.FindDescendant(gameObject, "Bom").GetComponent<Renderer>().material;
            mAudioEffectPlayer = GetComponent<Quariro.Unity.Audio.AudioEffectPlayer>();
            Color color = mBomMatrial.color;
            // Alpha 0 keeps the bomb overlay invisible until ShowBom fades it.
            color.a = 0.0f;
            mBomMatrial.color = color;
        }

        protected void Update() {
            Quaternion rot = mImageTransform.localRotation;
            Vector3 rot_e = rot.eulerAngles;
            rot_e.x = Mathf.SmoothDampAngle(rot_e.x, mTargetAngle, ref mRotationAcce, RotationTime);
            rot.eulerAngles = rot_e;
            mImageTransform.localRotation = rot;

            // Removal waits for both Destroy (mDestroyed) and the image having turned past 89
            // degrees, so the lowering animation is seen first; any running fade is stopped before
            // the object goes.
            if(mTargetAngle >= 90f && rot_e.x > 89f && mDestroyed) {
                if(mLastBomEffect != null) {
                    mLastBomEffect.Stop();
                }
                Destroy(gameObject);
            }
        }

        private void ShowBom() {
            if(mBomMatrial != null) {
                // Only one fade drives the material at a time, so a new hit stops the previous one
                // before starting again.
                if(mLastBomEffect != null) {
                    mLastBomEffect.Stop();
                }
                mLastBomEffect = new FadeInOut(new MaterialColorUpdater(mBomMatrial), 1, RotationTime * 0.5f, 0.05);
                QuariroAnimator.Start(mLastBomEffect, this);
            }
        }

        /// <summary>
        /// Flashes only while hits remain, then zeroes the count so the target reads as down and
        /// later Hit calls are ignored.
        /// </summary>
        public void ShowBomIfNotHit() {
            if(mHitCount > 0) {
                ShowBom();
                mHitCount = 0;
            }
        }

        public bool isDown {
            get {
                return mHitCount <= 0;
            }
        }

        public void Hit() {
            if(mHitCount > 0) {
                ShowBom();

                // Pre-decrement: only the hit that takes the count from 1 to 0 enters this block,
                // e.g. with hits 3 the third call scores.
                if((--mHitCount) == 0) {
					UserPlayerEvent evt = new UserPlayerEvent(UserPlayerEvent.EVENT_USER_SELECT);
                    evt["#"].AsInt = mId;
                    float time = Time.fixedTime - mStartTime;
                    evt["time"].AsFloat = time;
                    if(CustomizedOnTargetDown == null) {
                        Utils.GetLocalGamePlayer().SendEventToMaster(evt);
                    }

                    // A negative configured score replaces the computed one, e.g. mScore -5 gives
                    // score -5 whatever the time.
                    int score = CaveGameServer.GetScore(time);
                    if(mScore < 0) {
                        score = mScore;
                    }
                    // In local game mode a zero or negative score shows nothing and adds nothing;
                    // outside local mode every score is shown and added.
                    if(score > 0 || !Config.isLocalGameMode) {
                        GameObject scoreObj = GameObject.Find("LocalScoreAddedBase");
                        UI.EarnCoins.AddNumberEffect addNum = scoreObj.GetComponentInChildren<UI.EarnCoins.AddNumberEffect>();
						RectTransform addNumTransform = scoreObj.GetComponent<RectTransform>();
						RectTransform uiTransform = GameObject.Find("UI").GetComponent<RectTransform>();
						// A point one unit above the target is projected to screen space and then
						// into the UI rect's local space, so the number effect appears near the
						// target; the null camera is the form RectTransformUtility uses for an
						// overlay canvas.
						Vector3 retScreenVector = Camera.main.WorldToScreenPoint(new Vector3 (transform.position.x, transform.position.y+1, transform.position.z));
						Vector2 retUIVector = new Vector2 ();
						RectTransformUtility.ScreenPointToLocalPointInRectangle(uiTransform, new Vector2(retScreenVector.x, retScreenVector.y), null, out retUIVector);
						addNumTransform.anchoredPosition = retUIVector;
                        addNum.AddCoins(score);
                        Utils.GetLocalGamePlayer().AddScore(score);
                    }

                    // The clip depends on the configured mScore, not the computed score, so mScore
                    // 0 plays the negative clip, may vibrate and costs a life.
                    if(mScore > 0) {
                        mAudioEffectPlayer.clip = PositiveClip;
                    } else {
                        mAudioEffectPlayer.clip = NegativeClip;
						if(Config.isVibrateEnabled) {
							Handheld.Vibrate();
						}
                        mLocalGameLife.LoseOneLife();
                    }
                    mAudioEffectPlayer.Play();
                    Destroy();
                }
            }
        }

        public void PlayNegativeAudio() {
            mAudioEffectPlayer.clip = NegativeClip;
            mAudioEffectPlayer.Play();
        }

        /// <summary>
        /// The texture name gets ".png" appended, and the image height is divided by ratio, e.g.
        /// ratio 2 halves the y scale.
        /// </summary>
        public void SetParameter(LocalGameLife localGameLife, string texture, float ratio, int hits, int id, int score) {
            GameObject imageObj = QuariroUtils.FindDescendant(gameObject, "Image");
            Vector3 scale = imageObj.transform.localScale;
            QuariroUtils.SetTexture(GetComponentInChildren<TPHelper>(), texture + ".png", "Cave/cave0", "Cave/cave1");
            scale.y /= ratio;
            imageObj.transform.localScale = scale;
            mHitCount = hits;
            mId = id;
            mScore = score;
            mLocalGameLife = localGameLife;
        }

        public void Down() {
            mTargetAngle = 90;
        }

        /// <summary>
        /// Lowers and flags the target without removing it; Update destroys the GameObject once the
        /// rotation finishes.
        /// </summary>
        public void Destroy() {
            Down();
            mDestroyed = true;
            if(CustomizedOnTargetDown != null) {
                CustomizedOnTargetDown(id);
            }
        }

        public int id {
            get {
                return mId;
            }
        }

        public int score {
            get {
                return mScore;
            }
        }
    }
}
