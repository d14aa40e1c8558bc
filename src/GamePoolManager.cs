/*
 * Pools spawned instances by their prefab. Spawn reuses a despawned copy of the prefab before
 * cloning a new one, parents the instance, activates it and broadcasts OnSpawned. Despawn first
 * returns any pooled children, then broadcasts OnDespawned, deactivates the instance and detaches
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePoolManager : ComponentSingleton<GamePoolManager>
{
    private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
    private readonly List<Transform> despawned = new List<Transform>();

    /// <summary>A despawned copy of the prefab is reused before a new one is cloned.</summary>
    public Transform Spawn(Transform prefab, Transform parent)
    {
        // Every pooled instance was recorded in prefabOf when it was cloned, so the lookup cannot
        // miss.
        var instance = despawned.Find(t => prefabOf[t] == prefab);
        if (instance != null)
        {
            despawned.Remove(instance);
        }
        else
        {
            instance = Instantiate(prefab.gameObject).transform;
            prefabOf[instance] = prefab;
        }
        instance.SetParent(parent);
        // The instance is reset to the parent's origin with the prefab's rotation, so callers
        // place it after Spawn returns.
        instance.localPosition = Vector3.zero;
        instance.localRotation = prefab.localRotation;
        instance.gameObject.SetActive(true);
        instance.gameObject.BroadcastMessage("OnSpawned");
        return instance;
    }

    /// <summary>What was spawned under the instance goes back to the pool first.</summary>
    public void Despawn(Transform instance)
    {
        // Despawning an instance that is already in the pool does nothing, so repeated calls do
        // not add duplicates.
        if (despawned.Contains(instance)) return;
        foreach (var child in instance.gameObject.GetComponentsInChildren<Transform>())
            if (child != instance && prefabOf.ContainsKey(child)) Despawn(child);
        instance.gameObject.BroadcastMessage("OnDespawned");
        instance.gameObject.SetActive(false);
        // The instance is detached before it joins the pool, so it leaves its old parent's
        // hierarchy.
        instance.SetParent(null);
        despawned.Add(instance);
    }
}
