using UnityEngine;
using Quariro.BambooBattle.Cloud;

/// <summary>
/// Singleton that survives scene loads. A later copy destroys itself so only the first one stays.
/// </summary>
public class Global : MonoBehaviour {

    public static Global Instance;

    public static string OnlineTable = "ONLINE";
    // Use this for initialization
    void Awake() {

        if (Instance == null)
        {
            Debug.Log("Global created");
            //DontDestroyOnLoad on parent transform will also apply to all its children
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
        //Otherwise, if Instance is not equal to this, that means another Global object is already in existance, 
        //and should destroy this one to enforce the singleton pattern.
        else if (Instance != this)
        {
            Debug.Log("Global destroy");
            Destroy(gameObject);
        }
    }

    public void DoSomeThings()
    {
        Debug.Log("DoSomeThings");
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            Debug.Log("OnApplicationPause Pause");
        }
        else
        {
            Debug.Log("OnApplicationPause Resume");
        }
    }

    void Start () {
        Debug.Log("Global Start");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
