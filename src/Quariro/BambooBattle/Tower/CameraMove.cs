/*
 * Raises the camera as bamboos settle higher: OnBambooDead sets a target height, never below
 * MIN_Y, and Update eases toward it with SmoothDamp over about MOVE_SECONDS.
 */
using UnityEngine;
using Quariro.Unity;

namespace Quariro.BambooBattle.Tower
{
    public class CameraMove : MonoBehaviour
    {
        Vector3 lastBambooPosition = Vector3.zero;

        public float MIN_Y = 2.55f;

        public float MAX_DISTANCE = 0.5f;
        public float MOVE_SECONDS = 0.5f;

        float cameraY;
        float moveVelocity;

        // Use this for initialization
        void Start()
        {
            cameraY = transform.position.y;
        }

        public void OnBambooDead(GameObject bamboo)
        {
            lastBambooPosition = bamboo.transform.position;
            // The top is the bamboo's centre plus half its y scale.
            lastBambooPosition.y += bamboo.transform.localScale.y * 0.5f;

            // e.g. with the camera at 2.55 and a top at 3.1, the gap of 0.55 is at least 0.5, so
            // the target becomes 4.1.
            if (lastBambooPosition.y - transform.position.y >= MAX_DISTANCE)
            {
                cameraY = lastBambooPosition.y + MAX_DISTANCE * 2;
                Debug.Log("Move camera to " + cameraY + ", top bamboo y is " + lastBambooPosition.y);
            }

            if (cameraY < MIN_Y)
            {
                cameraY = MIN_Y;
            }
        }

        void Update()
        {
            var pos = transform.position;
            pos.y = Mathf.SmoothDamp(pos.y, cameraY, ref moveVelocity, MOVE_SECONDS);
            transform.position = pos;
        }

        /// <summary>
        /// Only the target changes here; Update then eases the camera down.
        /// </summary>
        public void Reset()
        {
            cameraY = MIN_Y;
        }

    }
}
