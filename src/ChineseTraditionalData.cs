/*
 * A localization Entry holding a key and its Traditional Chinese text; ExposeProperty wraps each
 * serialized field so both can be read and set.
 */
#region

using System;
using Quariro.Unity.Localization;
using UnityEngine;

#endregion

[Serializable]
public class ChineseTraditionalData : Entry
{
    [SerializeField] private string key;
    [SerializeField] private string data;

    [ExposeProperty]
    public string Key
    {
        get { return key; }
        set { key = value; }
    }

    [ExposeProperty]
    public string Data
    {
        get { return data; }
        set { data = value; }
    }
}
