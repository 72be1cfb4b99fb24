/*
 * Timed on-screen text run by coroutines that call back when done. StartCountdown counts down from
 * the rounded duration to 1, then shows Go, holding each entry for one second. ShowReadyGo shows
 * Ready for two seconds, then Go for one. Both call the callback first and clear the text after
 * it. ShowTimeUp shows the localized time-up text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI
{

    public class Countdown : GameBehaviour
    {
        private Text mTextField;
        public float mDuration = 3f;
        private System.Action<Countdown> mCallback;

        protected override void ReadyStart()
        {
            mTextField = GetComponent<Text>();
            mTextField.text = string.Empty;
        }

        private IEnumerator DoCountdown()
        {
            var textList = new List<string>();
            // mDuration 3 gives "3", "2", "1", "Go", four seconds in all. A value that rounds to 0
            // or less shows only Go.
            var duration = Mathf.RoundToInt(mDuration);
            while (duration > 0)
            {
                textList.Add(duration.ToString());
                duration--;
            }
            textList.Add("Go");
            foreach (var text in textList)
            {
                mTextField.text = text;
                yield return new WaitForSeconds(1f);
            }

            if (mCallback != null)
            {
                // The callback runs while Go is still shown; the text is cleared only after it
                // returns.
                mCallback.Invoke(this);
            }

            mTextField.text = string.Empty;
        }

        public void StartCountdown(Action<Countdown> callback)
        {
            mTextField.text = mDuration.ToString();

            mCallback = callback;

            StartCoroutine(DoCountdown());
        }

        private IEnumerator DoReadyGo(Action<Countdown> callback)
        {
            mTextField.text = "Ready";

            yield return new WaitForSeconds(2f);

            mTextField.text = "Go";

            yield return new WaitForSeconds(1f);

            if (callback != null)
            {
                callback.Invoke(this);
            }

            mTextField.text = string.Empty;
        }

        public void ShowReadyGo(Action<Countdown> callback)
        {
            StartCoroutine(DoReadyGo(callback));
        }

        public void ShowTimeUp()
        {
            mTextField.text = mMessageBundle.Get("timeup");
        }
    }
}
