using UnityEngine;

/// <summary>
/// One live component of type T. Instance is the one that registered in Awake, else one found in
/// the scene, else a new one on its own GameObject.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }

            // Nothing in the scene: a new object is made, and its Awake registers it too.
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return instance;
        }
    }

    /// <summary>
    /// The latest component to wake becomes the instance.
    /// </summary>
    protected virtual void Awake()
    {
        instance = this as T;
    }
}
