/*
 * Animates a card flipping about its z axis. Turn plays the sound and sets the turn flag. Update
 * then eases the angle toward targetAngle each frame and, once close, snaps it, hands the card to
 * physics and removes this component.
 */
using UnityEngine;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.Poker
{
    public class CardTurn : MonoBehaviour
    {
        public float ROTATION_TIME = 0.125f;
        public float DEAD_ANGLE_DIFF = 8.0f;
        public bool turn;

        private float velocity;
        private float targetAngle = 180.0f;
        private bool endTurn = false;
        private Rigidbody rigidbodyInstance;

        private AudioEffectPlayer audioEffectPlayer;

        // Use this for initialization
        public void Start()
        {
            audioEffectPlayer = GetComponent<AudioEffectPlayer>();
            rigidbodyInstance = GetComponent<Rigidbody>();
        }

        // Update is called once per frame
        public void Update()
        {
            if (turn)
            {
                Quaternion r = transform.rotation;
                Vector3 euler = r.eulerAngles;
                float deadDir;

                // The z angle is negated before easing and negated back on write, so the card
                // heads for a z of -targetAngle; velocity carries the smoothing state between
                // frames.
                deadDir = Mathf.SmoothDampAngle(-transform.eulerAngles.z, targetAngle, ref velocity, ROTATION_TIME);

                euler.z = -deadDir;
                // Finishes once the eased value is negative and no lower than -(targetAngle +
                // DEAD_ANGLE_DIFF). For example, -185 gives 185 - 180 = 5, which is within 8.
                if (deadDir < 0 && (-deadDir - targetAngle) <= DEAD_ANGLE_DIFF)
                {
                    rigidbodyInstance.isKinematic = false;
                    euler.z = -targetAngle;
                    endTurn = true;
                    Destroy(this);
                }

                r.eulerAngles = euler;
                transform.rotation = r;
            }
        }

        public void Turn()
        {
            // Depends on Start having cached the audio player.
            audioEffectPlayer.Play();
            turn = true;
        }

        public bool IsEndTurn()
        {
            return endTurn;
        }
    }
}
