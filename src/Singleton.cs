/*
 * Keeps the first Awake-ed instance of T in a static field; any later instance's Awake destroys
 * its whole GameObject.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get { return instance; }
    }

    public virtual void Awake()
    {
      
        if (instance == null)
        {
            instance = this as T;
            return;
        }

        Destroy(gameObject);
    }

}
