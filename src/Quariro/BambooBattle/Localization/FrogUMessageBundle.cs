/*
 * Loads localized text at startup. It reads the default message map from Resources under
 * Localization/Default, then the map named after the device language, keeps this object across
 * scene loads and finally calls AllLanguagesReady.
 */
using UnityEngine;
using Quariro.Unity.Localization;


namespace Quariro.BambooBattle.Localization
{
  public class FrogUMessageBundle : MessageBundle
  {
    private void LoadMessageMap(SystemLanguage language){
      MessageMap map = Resources.Load<MessageMap>("Localization/" + language.ToString());

      if(map != null){
        AddLanguage(language, Resources.Load<MessageMap>("Localization/" + language.ToString()).dataList);
      }else{
        Debug.LogWarning("No message map for " + language);
      }
    }

    void Awake()
    {
      SetDefaultLanguage(Resources.Load<MessageMap>("Localization/Default").dataList);

      // Generic Chinese is served by the Traditional Chinese map, since no map is looked up under
      // the plain Chinese name.
      if(Application.systemLanguage.Equals(SystemLanguage.Chinese)) {
         LoadMessageMap(SystemLanguage.ChineseTraditional);
      }else{
        LoadMessageMap(Application.systemLanguage);
      }

      DontDestroyOnLoad(gameObject);

      AllLanguagesReady();
    }
  }
}
