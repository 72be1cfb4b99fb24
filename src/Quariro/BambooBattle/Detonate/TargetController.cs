/*
 * Controls one falling target. DetonateGameClient calls SetParameter right after Instantiate,
 * which runs after Awake has found the texture helper and before Start. SetParameter sets drag,
 * frames, aspect ratios and score, and Start then begins cycling those frames. A frog collision
 * adds the score through the local player. A coin then plays its sound from a separate object and
 * is destroyed. A bomb burns the frog, may vibrate and explodes. A ground hit fades the image out.
 * Update destroys the object once its image or explosion has faded.
 */
using UnityEngine;
using System.Collections;
using Quariro.Unity;
using Quariro.Unity.Animation;
using Quariro.Unity.Audio;
using Quariro.BambooBattle;
using Quariro.BambooBattle.Network;

namespace Quariro.BambooBattle.Detonate
{
    public class TargetController : MonoBehaviour
    {
        public float ExplodeTime = 0.5f;
        public float MAX_DRAG = 6.0f;
        public float MIN_DRAG = 2.0f;
        public float ChangeTextureTime = 0.25f;
        public AudioClip PositiveClip;
        public AudioClip NegativeClip;
        public GameObject TemporaryAudioEffectPlayer;
        
        private float mImageTargetAlpha = 1;
        private FadeInOut mLastBomEffect;
        private GameObject mFrog;
        private UserPlayer localPlayer;
        private int mScore;
        private GameObject mGround;
        private Material mImageMaterial;
        private Material mExplodeMaterial;
        private float mAcce;
        private bool mExplode;
        private GameStates mGameState;
        private AudioEffectPlayer mAudioEffectPlayer;
        private Material mMaterial;

        private string[] mTextures;
        private float[] mRatios;

        private TPHelper mTextureHelper;

        void Awake()
        {
            mTextureHelper = GetComponentInChildren<TPHelper>();
        }

        void Start()
        {
            mFrog = GameObject.Find("Frog");
            mGround = GameObject.Find("Ground");
            localPlayer = Utils.GetLocalGamePlayer();
            mImageMaterial = QuariroUtils.FindDescendant(gameObject, "Image").GetComponent<Renderer>().material;
            mExplodeMaterial = QuariroUtils.FindDescendant(gameObject, "Explode").GetComponent<Renderer>().material;
            mGameState = Utils.GetGameStates();
            mAudioEffectPlayer = GetComponent<AudioEffectPlayer>();
            // The explosion image starts fully transparent until ShowExplode.
            Color color = mExplodeMaterial.color;
            color.a = 0;
            mExplodeMaterial.color = color;

            StartCoroutine(TextureAnimations());
        }

        void Update()
        {
            Color color = mImageMaterial.color;

            color.a = Mathf.SmoothDamp(color.a, mImageTargetAlpha, ref mAcce, ExplodeTime);
            mImageMaterial.color = color;

            // The object is destroyed once a fade-out is nearly finished, or once an explosion's
            // alpha drops below 0.05.
            if ((mImageTargetAlpha == 0 && color.a < 0.05f) || (mExplode && mExplodeMaterial.color.a < 0.05f))
            {
                Destroy(gameObject);
            }
        }

        private void ShowExplode()
        {
            Color color = mExplodeMaterial.color;
            Quaternion sameOrientation = transform.rotation;
            Vector3 eularAngles = sameOrientation.eulerAngles;

            if (mLastBomEffect != null)
            {
                mLastBomEffect.Stop();
            }
            eularAngles.z = 0.0f;
            sameOrientation.eulerAngles = eularAngles;
            transform.rotation = sameOrientation;
            // Removing the body and collider stops the fall and any further collisions.
            Destroy(GetComponent<Rigidbody>());
            Destroy(GetComponent<BoxCollider>());
            mLastBomEffect = new FadeInOut(new MaterialColorUpdater(mExplodeMaterial), 1, ExplodeTime, 0.05);
            QuariroAnimator.Start(mLastBomEffect, this);
            // Set just above Update's 0.05 cutoff so the exploded object is not destroyed at once.
            color.a = 0.051f;
            mExplodeMaterial.color = color;
            mImageTargetAlpha = 0;
            mExplode = true;
        }

        IEnumerator TextureAnimations()
        {
            int index = 0;
            GameObject image = QuariroUtils.FindDescendant(gameObject, "Image");
            Vector3 scale = image.transform.localScale;

            while (true)
            {
                yield return new WaitForSeconds(ChangeTextureTime);
                // Frame 0 is shown by SetParameter, so the loop moves to 1 first. A one-frame bomb
                // stays on frame 0.
                index = (index + 1) % mTextures.Length;
                mTextureHelper.SwitchTexture(mTextures[index]);
                scale.y = scale.x / mRatios[index];
                image.transform.localScale = scale;
            }
        }

        public void SetParameter(string[] textures, float[] ratios, int id, float dropSpeed, int score)
        {
            GameObject image = QuariroUtils.FindDescendant(gameObject, "Image");
            Vector3 scale = image.transform.localScale;

            // Drop speed 1 gives MIN_DRAG (2), 0 gives MAX_DRAG (6), and 0.5 gives 4. Values
            // outside 0–1 are clamped by Lerp.
            GetComponent<Rigidbody>().drag = Mathf.Lerp(MIN_DRAG, MAX_DRAG, 1 - dropSpeed);
            mRatios = ratios;
            scale.y = scale.x / ratios[0];
            image.transform.localScale = scale;
            mScore = score;
            mTextures = textures;
            mTextureHelper.SwitchTexture(mTextures[0]);
        }

        void OnCollisionEnter(Collision co)
        {
            bool hit = false;
            bool play = false;

            if (!mGameState.IsGameOver())
            {
                if (co.gameObject == mFrog)
                {
                    // In local game mode negative scores are not applied, so bombs do not cost
                    // points there.
                    if (mScore > 0 || !Config.isLocalGameMode)
                    {
                        localPlayer.AddScore(mScore);
                    }
                    hit = true;

                    if (mScore < 0)
                    {
                        mAudioEffectPlayer.clip = NegativeClip;
                        mAudioEffectPlayer.Play();
                        mFrog.GetComponent<FrogController>().Burn();
                        play = true;
                        if (Config.isVibrateEnabled)
                        {
                            Handheld.Vibrate();
                        }
                    }
                }
                else if (co.gameObject == mGround)
                {
                    // A target that reaches the ground fades out, and a bomb also explodes.
                    mImageTargetAlpha = 0;

                    if (mScore < 0)
                    {
                        play = true;
                    }
                }
            }
            // A bomb explodes only once. A coin caught by the frog plays its clip on a temporary
            // player, because this object is destroyed straight away.
            if (play && !mExplode)
            {
                ShowExplode();
            }
            else if (hit)
            {
                GameObject pPlayer = Instantiate(TemporaryAudioEffectPlayer);

                pPlayer.GetComponent<TemporalAudioEffectPlayer>().Play(PositiveClip);
                Destroy(gameObject);
            }
        }
    }
}
