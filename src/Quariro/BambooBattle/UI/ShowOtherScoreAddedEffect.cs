/*
 * Plays the child AddNumberEffect with the added amount for each score update that did not come
 * from the local player. Local updates are ignored.
 */
using UnityEngine;
using Quariro.BambooBattle.UI.EarnCoins;

namespace Quariro.BambooBattle.UI
{
    public class ShowOtherScoreAddedEffect : MonoBehaviour
    {
        AddNumberEffect mEffect;

        void Start()
        {
            mEffect = GetComponentInChildren<AddNumberEffect>();
        }

        public void OnScoreUpdate(ScoreUpdateDesc desc)
        {
            if(!desc.isLocal)
            {
                mEffect.AddCoins (desc.addedScore);
            }
        }
    }
}
