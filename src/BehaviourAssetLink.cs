using UnityEngine;

/// <summary>Links a behaviour to the asset that created it.</summary>
public class BehaviourAssetLink
{
    public ScriptableObject Asset;
}
