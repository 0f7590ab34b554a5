using UnityEngine;

public class SingletonBase<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    /// <summary>
    /// Falls back to a scene search when no Awake has registered an instance yet, and is null if
    /// none exists.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (T)FindObjectOfType(typeof(T));
            }

            return instance;
        }
    }

    void Awake()
    {
        // The first instance survives scene loads and alone runs OnAwake; later copies destroy
        // their whole GameObject.
        if (instance == null)
        {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
            OnAwake();
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    protected virtual void OnAwake() {}
}
