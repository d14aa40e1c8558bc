using UnityEngine;

/// <summary>An asset that creates its prefab through the pool.</summary>
public class PrefabAsset : ScriptableObject
{
    public GameObject Prefab;

    /// <summary>Spawns under the parent, at a world position or else at a local one, links this asset and initializes.</summary>
    public GameObject CreateGameObject(Transform parent, Vector3 position = default, bool worldPosition = false)
    {
        var instance = GamePoolManager.Instance.Spawn(Prefab.transform, parent);
        if (worldPosition) instance.position = position;
        else instance.localPosition = position;
        foreach (var behaviour in instance.GetComponents<BaseBehaviour>())
        {
            behaviour.Asset = new BehaviourAssetLink { Asset = this };
            behaviour.Initialize();
        }
        return instance.gameObject;
    }
}
