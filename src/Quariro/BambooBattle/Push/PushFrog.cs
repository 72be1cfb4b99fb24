/*
 * Turns a mouse swipe into a single launch of this object's rigidbody while the game is started
 * and not paused. Update records where and when the button went down. On release it turns the
 * screen-pixel drag into a speed and checks its direction and strength. If the swipe passes, it
 * plays a sound, applies an impulse, signals this object and the object named "BambooGenerator",
 * then removes this component so the object is pushed only once. localGameLife must be assigned
 * before Update runs.
 */
using UnityEngine;
using Quariro.Unity.Audio;
using Quariro.Unity;

namespace Quariro.BambooBattle.Push
{
    public class PushFrog : MonoBehaviour
    {
        Vector2 mouseDownPosition;
        GameStates gameStates;
        AudioEffectPlayer audioEffectPlayer;
        LocalGameLife mLocalGameLife;

        public float PUSH_SCALE = 1.0f;
        public float MOVE_MAGNITUDE = 0.05f;
        public float MinPushY = 1.0f;

        float mouseDownTime = -1;

        // Use this for initialization
        void Start()
        {
            gameStates = Utils.GetGameStates();
            audioEffectPlayer = GetComponent<AudioEffectPlayer>();
        }

        public LocalGameLife localGameLife
        {
            set
            {
                mLocalGameLife = value;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (gameStates.GetState() != GameStates.STATE_STARTED || mLocalGameLife.isPaused)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                mouseDownPosition = Input.mousePosition;
                mouseDownTime = Time.time;
                
            } else if (Input.GetMouseButtonUp(0))
            {
                Rigidbody rigidbody = GetComponent<Rigidbody>();
                Vector2 moveDirection = new Vector2(Input.mousePosition.x - mouseDownPosition.x, Input.mousePosition.y - mouseDownPosition.y);
                Vector2 pushDirection = new Vector2(0, 1);
                float gestureTime = Time.time - mouseDownTime;
                mouseDownTime = -1;

                // Horizontal drag counts half as much as vertical, and dividing by the hold time
                // turns distance into speed; e.g. a 2 m upward drag held for 0.5 s gives y = 4.
                moveDirection.x = QuariroUtils.PixelToCenterMeter(moveDirection.x) * 0.5f;
                moveDirection.y = QuariroUtils.PixelToCenterMeter(moveDirection.y);
                moveDirection /= gestureTime;

                // A swipe is accepted only within 65 degrees of straight up, fast enough overall
                // and fast enough forward; anything else is logged and ignored.
                if (Vector2.Angle(moveDirection, pushDirection) < 65 && moveDirection.magnitude >= MOVE_MAGNITUDE && moveDirection.y >= MinPushY)
                {
                    GameObject bamboo = GameObject.Find("BambooGenerator");

                    Debug.Log("Push " + moveDirection);
                    
                    audioEffectPlayer.Play();

                    rigidbody.isKinematic = false;
                    // Screen y becomes world z, so an upward swipe pushes the object forward.
                    rigidbody.AddForce(new Vector3(moveDirection.x * PUSH_SCALE, 0, moveDirection.y * PUSH_SCALE), ForceMode.Impulse);
					gameObject.BroadcastMessage("StartMove");
                    gameObject.BroadcastMessage("StartPositionSync");
                    bamboo.BroadcastMessage("SpawnFrog");
                    // Removing only this component stops later swipes from pushing the same object
                    // again.
                    Destroy(this);
                } else
                {
                    Debug.Log("Ignore " + moveDirection);
                }
            }
        }
    }

}
