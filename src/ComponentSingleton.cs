using UnityEngine;

public abstract class ComponentSingleton<T> : MonoBehaviour where T : ComponentSingleton<T>
{
    /// <summary>The active one in the scene, made when there is none.</summary>
    public static T Instance => FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
}
