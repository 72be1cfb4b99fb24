/*
 * Keeps a UI Toggle in sync with an integer PlayerPrefs entry, which can be inverted, and shows a
 * localized toast when the user changes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Quariro.Unity;

public class PlayerPrefsToggle : MonoBehaviour {
	Toggle ToggleSelf;
	public bool IsReversed = false;

	public string ToastKey;
	public string TargetPlayerPrefs = string.Empty;

	float mStartTime;

	// Use this for initialization
	void Start () {
		mStartTime = Time.fixedTime;
		ToggleSelf = GetComponent<Toggle>();

		ToggleSelf.onValueChanged.AddListener( (isOn) => {
			PlayerPrefs.SetInt(TargetPlayerPrefs, isOn? filter(1):filter(0));

			if(!string.IsNullOrEmpty(ToastKey) && Time.fixedTime - mStartTime > 0.5f){
				string key = ToastKey + (isOn ? "_on_":"_off_")+ "toast";
				QuariroUtils.ShowToast(QuariroUtils.GetMessageBundle().Get(key, null));
			}
		} ) ;
			
		// This runs after the listener is added, so a changed state writes straight back to
		// PlayerPrefs. The 0.5 s guard stops that write from showing a toast. A missing key reads
		// 0, so a reversed toggle starts on.
		ToggleSelf.isOn = filter(PlayerPrefs.GetInt(TargetPlayerPrefs)) >= 1;
	}

	int filter(int v){
		int result;

		if(IsReversed){
			result = Mathf.Abs(v-1);
		}else{
			result = v;
		}

		return result;
	}
}
