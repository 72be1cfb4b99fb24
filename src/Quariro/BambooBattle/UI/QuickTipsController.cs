/*
 * Shows a scene's tip image once per device. On the first visit it stores a PlayerPrefs flag keyed
 * by scene name, loads the matching sprite from Resources, brings the image to the front and fades
 * it in. Later visits, or local game mode, destroy it at once. When a game master event reports
 * client scene data ready, it waits ShowTime seconds, fades out and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Quariro.Unity;

namespace Quariro.BambooBattle.UI {
	public class QuickTipsController : MonoBehaviour {
		
		Image mImage;
		public float ShowTime = 3f;
		public float FadeOutTime = 0.25f;

		// Use this for initialization
		void Start () {

			string prefsKeyName = "QuicksTipsFor"+ QuariroUtils.activeSceneName;

			int hasShown = PlayerPrefs.GetInt(prefsKeyName);


			mImage = GetComponent<Image>();

			if(hasShown != 1 && !Config.isLocalGameMode) {
					
				mImage.sprite = Resources.Load<Sprite>("QuickTips/" + QuariroUtils.activeSceneName);
				transform.SetAsLastSibling();

				// The flag is saved before the tip is seen, so it will not show again even if the
				// scene is left early.
				PlayerPrefs.SetInt(prefsKeyName, 1);
				PlayerPrefs.Save();

				StartCoroutine(FadeIn());

			}else{
				DestroyObject(this.gameObject);
			}
		}

		public void OnGameMasterEvent(SimpleJSON.JSONClass node){
			int type = node["."].AsInt;

			if(type == Network.GameMasterEvent.EVENT_CLIENT_SCENE_DATA_READY){
				StartCoroutine(DelayToDestroy());
			}
		}

		IEnumerator FadeIn(){
			float velocity = 0f;
			float alpha = mImage.color.a;
			do{
				yield return 0;

				// FadeOutTime is also the smoothing time for the fade-in. The loop stops above
				// 0.95 and then snaps alpha to 1.
				alpha = Mathf.SmoothDamp(alpha, 1f, ref velocity, FadeOutTime);

				QuariroUtils.SetAlpha(mImage, alpha);

				if(alpha > 0.95f){
					break;
				}
			}while(true);

			QuariroUtils.SetAlpha(mImage, 1f);
		}

		IEnumerator DelayToDestroy(){

			float velocity = 0f;
			float alpha = mImage.color.a;

			yield return new WaitForSeconds(this.ShowTime);

			do{
				yield return 0;

				alpha = Mathf.SmoothDamp(alpha, 0f, ref velocity, FadeOutTime);

				QuariroUtils.SetAlpha(mImage, alpha);

				if(alpha < 0.05f){
					break;
				}
			}while(true);

			DestroyObject(this.gameObject);

		}
	}
}
