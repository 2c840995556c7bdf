/*
 * Keeps the first instance of T alive across scene loads and, in Awake, destroys the GameObject of
 * any later instance.
 */
using UnityEngine;
using UtilityBox;

namespace UtilityBox
{
public class SingletonDontKill<T>: MonoBehaviour where T: MonoBehaviour {
    protected static T instance;

    public static T I
    {
        get
        {
            return instance;
        }

    }

    protected virtual void Awake()
    {

        CheckAndDestroyAnotherInstance();
        if (instance != null && instance != this)
        {
            // Destroy takes effect only at the end of the frame, so this return keeps a duplicate
            // from registering itself.
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        instance = FindObjectOfType<T>();


    }

    private void CheckAndDestroyAnotherInstance()
    {
        if ( instance != null && instance != this)
        {
            Debug.Log((gameObject.name + " marked as DontDestroyOnLoad has duplicate instance. Now killing it.").Color(Colors.yellow));
            Destroy(this.gameObject);
        }
    }
}
}
