using UnityEngine;

/// <summary>
/// singleton Unity3D MonoBehaviours
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    /// <summary>
    /// gets the instance of this singleton.
    /// </summary>
    public static T Instance
    {
        get
        {
            // Looks for an existing component in the scene first. A new GameObject named after the
            // type is created only when none is found.
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null)
                {
                    var obj = new GameObject(typeof(T).ToString());
                    instance = obj.AddComponent<T>();
                }
            }
            return instance;
        }

    }
}
