/*
 * Drives one hand model's local position and the Kbom fade through a small state machine, advanced
 * by an external per-frame Update call. SetState starts a select or fake move. Update eases z and
 * y toward per-state targets and drops back to idle on arrival. Whichever hand last entered select
 * owns the Kbom alpha through the shared owner slot.
 */
using System;
using UnityEngine;

namespace Quariro.BambooBattle.Poker
{
    class Hand
    {
        public const int HAND_IDLE = 0;
        public const int HAND_SELECT = 1;
        public const int HAND_FAKE = 2;
        private const float handRotationTime = 0.0625f;

        private const float FAKE_RATIO = 0.375f;

        private GameObject gameObject;
        private int state;
        private float defaultZ;
        private float defaultY;
        private Renderer kbomRenderer;

        /// <summary>
        /// One-element array passed in by the creator; hands given the same array share which of
        /// them last selected.
        /// </summary>
        [NonSerialized]
        private Hand[] owner;

        public Hand(GameObject localGameObject, float localDefaultZ, float localDefaultY, Renderer localKbomRenderer, Hand[] localOwner)
        {
            gameObject = localGameObject;
            defaultZ = localDefaultZ;
            kbomRenderer = localKbomRenderer;
            owner = localOwner;
            defaultY = localDefaultY;
        }

        public void Update()
        {
            float z = 0;
            float y = 0;
            float dz, dy, ratio;
            Transform t = gameObject.transform;
            Vector3 lp = t.localPosition;

            switch (state)
            {
                case HAND_IDLE:
                    z = 0;
                    break;
                case HAND_SELECT:
                    z = defaultZ;
                    break;
                case HAND_FAKE:
                    z = defaultZ;
                    break;
                default:
                    Debug.LogError("Unknown state: " + state);
                    break;
            }
            y = defaultY;

            // Lerp covers deltaTime / 0.0625 of the remaining gap each frame: about 27% at 60 fps.
            // At 16 fps or slower the factor reaches 1 and the hand snaps.
            dz = Mathf.Lerp(t.localPosition.z, z, Time.deltaTime / handRotationTime);
            dy = Mathf.Lerp(t.localPosition.y, y, Time.deltaTime / handRotationTime);

            lp.z = dz;
            lp.y = dy;
            t.localPosition = lp;

            switch (state)
            {
                case HAND_SELECT:
                    // Select ends when z is within 0.01 of defaultZ; the idle target of 0 then
                    // pulls the hand back.
                    if (state != HAND_IDLE && Mathf.Abs(z - dz) <= 0.01f)
                    {
                        state = HAND_IDLE;
                    }
                    break;
                case HAND_FAKE:
                    // Fake starts at twice defaultY, so it ends once y has slid back to defaultY.
                    if (state != HAND_IDLE && Mathf.Abs(y - dy) <= 0.01f)
                    {
                        state = HAND_IDLE;
                    }
                    break;
            }

            // hand animation
            if (owner[0] == this)
            {
                // Before any hand has selected, owner[0] is null and no hand touches the Kbom
                // alpha.
                ratio = 0.0f;

                Color c = kbomRenderer.material.color;
                switch (state)
                {
                    case HAND_SELECT:
                        // Alpha is the fraction of defaultZ reached, so dz 0.75 over 1.5 gives
                        // 0.5. In fake state the ratio stays 0, which hides the Kbom.
                        ratio = dz / z;
                        break;
                    case HAND_IDLE:
                        ratio = dz / defaultZ;
                        break;
                }
                c.a = ratio;
                kbomRenderer.material.color = c;
            }
        }

        public void SetState(int localState)
        {
            state = localState;
            if (state == HAND_SELECT)
            {
                owner[0] = this;
            }
            if (state == HAND_FAKE)
            {
                Vector3 lp = gameObject.transform.localPosition;
                lp.z = defaultZ;
                lp.y = defaultY * 2;
                gameObject.transform.localPosition = lp;
            }
        }
    }
}
