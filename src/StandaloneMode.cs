/*
 * Keeps its GameObject alive across scene loads.
 */
using UnityEngine;
using Quariro.Unity;
using HutongGames.PlayMaker;

public class StandaloneMode : MonoBehaviour
{

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
