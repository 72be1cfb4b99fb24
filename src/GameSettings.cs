/*
 * Stores the vibration preference in PlayerPrefs as 1 or 0; an absent key reads as 0, so vibration
 * is off.
 */
using UnityEngine;
using Quariro.Unity;

public static class GameSettings
{
    public static string Key_IsVibrateEnable = "IsVibrateEnable";

    public static bool IsVibrateEnable()
    {
        return PlayerPrefs.GetInt(Key_IsVibrateEnable) >= 1;
    }

    public static void EnableVibrate(bool enable)
    {
        PlayerPrefs.SetInt(Key_IsVibrateEnable, enable ? 1 : 0);
    }
}
