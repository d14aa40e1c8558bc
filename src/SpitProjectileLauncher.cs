using System;
using UnityEngine;

[Serializable]
public class SpitProjectileLauncher
{
    public PrefabAsset Projectile;
    public Vector3 Offset = new Vector3(1, 1.5f);

    /// <summary>Spawns the projectile ahead of the origin, along its facing.</summary>
    public void LaunchProjectile(Transform origin) =>
        Projectile.CreateGameObject(null, origin.position + origin.TransformDirection(Offset), true);
}
