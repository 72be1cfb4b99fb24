/*
 * Keeps a ceiling object just above the latest dead bamboo, never below MIN_Y, and remembers that
 * bamboo's transform for GetDeadBambooTransform.
 */
using UnityEngine;

namespace Quariro.BambooBattle.Tower
{
    public class CeilMove : MonoBehaviour
    {
        Vector3 lastBambooPosition = Vector3.zero;
        float ceilY;
        float moveVelocity;

        public float MIN_Y = 1.5f;
        public float MAX_DISTANCE = 2;
        Transform deadBambooTransform;

        // Use this for initialization
        void Start()
        {
            var pos = transform.position;
            pos.y = ceilY = MIN_Y;
            transform.position = pos;
        }

        public void OnBambooDead(GameObject bamboo)
        {
            lastBambooPosition = bamboo.transform.position;

            // e.g. with the ceiling at 1.5 and a bamboo at 0.8, the gap of 0.7 is under 2, so the
            // ceiling moves to 2.8.
            if (Mathf.Abs(transform.position.y - lastBambooPosition.y) < MAX_DISTANCE)
            {
                ceilY = lastBambooPosition.y + MAX_DISTANCE;
                Debug.Log("Move ceil to " + ceilY + ", top bamboo y is " + lastBambooPosition.y);
            }

            if (ceilY < MIN_Y)
            {
                ceilY = MIN_Y;
            }

            // Applies the new height at once instead of waiting for the next frame.
            Update();
            deadBambooTransform = bamboo.transform;
        }

        void Update()
        {
            var pos = transform.position;
            pos.y = ceilY;
            transform.position = pos;
        }

        public Transform GetDeadBambooTransform()
        {

            return deadBambooTransform;
        }

        public void Reset()
        {
            ceilY = MIN_Y;
            // The position itself follows on the next Update.
            deadBambooTransform = null;
        }
    }
}
