/*
 * Extension helpers for tag checks, component lookup with a success flag, and named children
 * created on demand.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static Tags GetTags(this GameObject go) => go.GetComponent<Tags>();
    /// <summary>
    /// An object without a Tags component matches no tags.
    /// </summary>
    public static bool HasAllTags(this GameObject go, params Tag[] tags) => go.GetTags()?.HasAll(tags) ?? false;
    public static bool HasAnyTags(this GameObject go, params Tag[] tags) => go.GetTags()?.HasAny(tags) ?? false;

    public static bool GetComponent<T>(this GameObject go, out T component)
    {
        component = go.GetComponent<T>();
        return component != null;
    }

    /// <summary>The child of that name with its T, made when there is none.</summary>
    public static T Child<T>(this Component owner, string name) where T : Component
    {
        // The lookup uses a plain name, so only a direct child of the owner is matched.
        var child = owner.transform.Find(name);
        if (child == null)
        {
            child = new GameObject(name).transform;
            child.SetParent(owner.transform);
            child.localPosition = Vector3.zero;
        }
        return child.GetComponent<T>() ?? child.gameObject.AddComponent<T>();
    }
}
