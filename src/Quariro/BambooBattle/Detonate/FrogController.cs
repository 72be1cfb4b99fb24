/*
 * Moves the frog horizontally toward the pointer while a press is held, and shows the burned
 * texture for a while after a bomb hit. Movement starts only after the press has moved more than
 * StartMoveCM sideways. After that, each frame steps the frog toward the pointer until the press
 * is released. Burn starts the texture timer and takes a life, and Update counts the timer down
 * and restores the normal texture.
 */
using UnityEngine;
using Quariro.Unity;
using Quariro.BambooBattle;

namespace Quariro.BambooBattle.Detonate
{
    public class FrogController : MonoBehaviour
    {
        public float MoveSpeed = 2.5f;
        public float StartMoveCM = 0.25f;
        public float BurnTime = 2.0f;
        private Vector2 mStartDownPosition;
        private float mBurnTime = 0;
        private TPHelper mTextureHelper;

        public LocalGameLife LocalGameLifeInstance;

        void Start()
        {
            mTextureHelper = GetComponentInChildren<TPHelper>();
        }

        private bool mLastPointerUp = true;

        void Update()
        {
            Vector3 pos = transform.position;
            Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);

            // mLastPointerUp stays true until the frame the button goes down, and that press
            // position is recorded.
            if (mLastPointerUp)
            {
                mLastPointerUp = !Input.GetMouseButtonDown(0);

                if (!mLastPointerUp)
                {
                    mStartDownPosition = Input.mousePosition;
                }
            }
            else
            {
                // Only sideways movement counts. The pixel distance is converted to centimetres
                // before it is compared with StartMoveCM.
                float offset = Mathf.Abs(Input.mousePosition.x - mStartDownPosition.x);

                if (QuariroUtils.PixelToCenterMeter(offset) > StartMoveCM)
                {
                    bool move = false;

                    mStartDownPosition.x = float.PositiveInfinity; // Infinity, so once move, it always move

                    // After a step toward the pointer, the new position is kept only if the
                    // pointer is still on the same side. This stops the frog from overshooting and
                    // jittering past it.
                    if (Input.mousePosition.x > screenPos.x)
                    {
                        pos.x += MoveSpeed * Time.deltaTime;
                        screenPos = Camera.main.WorldToScreenPoint(pos);

                        if (Input.mousePosition.x > screenPos.x)
                        {
                            move = true;
                        }
                        else
                        {
                            move = false;
                        }
                    }
                    else if (Input.mousePosition.x < screenPos.x)
                    {
                        pos.x -= MoveSpeed * Time.deltaTime;
                        screenPos = Camera.main.WorldToScreenPoint(pos);

                        if (Input.mousePosition.x < screenPos.x)
                        {
                            move = true;
                        }
                        else
                        {
                            move = false;
                        }
                    }

                    if (move)
                    {
                        transform.position = pos;
                    }
                }

                // The drag ends only on the frame the button is released.
                mLastPointerUp = Input.GetMouseButtonUp(0);
            }

            // Counts the burn down by frame time and switches back to frog.png once it reaches
            // zero.
            if (mBurnTime > 0)
            {
                mBurnTime -= Time.deltaTime;
                if (mBurnTime <= 0)
                {
                    mTextureHelper.SwitchTexture("frog.png");
                }
            }
        }

        public void Burn()
        {
            if (!LocalGameLifeInstance.isPaused)
            {
                // A hit during a running burn does not restart the timer, but it still takes a
                // life.
                if (mBurnTime <= 0)
                {
                    mBurnTime = BurnTime;
                    mTextureHelper.SwitchTexture("frog_boom.png");
                }
                LocalGameLifeInstance.LoseOneLife();
            }            
        }
    }
}
