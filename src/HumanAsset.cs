/*
 * Tuning data for a human prefab, read as plain public fields: vision and aim cone sizes, vision
 * angle limits, explosion assets and named attachments.
 */
using System.Collections.Generic;
using UnityEngine;

public class HumanAsset : PrefabAsset
{
    public bool VisionFollowTarget;
    public int RayCount = 5;
    public float FieldOfView = 60;
    public int AimRayCount = 3;
    public float AimFieldOfView = 20;
    public float AimDistance = 10;
    public Range VisionAngleRange = new Range { MinValue = -45, MaxValue = 45 };
    public bool OverrideOnAim;
    public PrefabAsset[] ExplosionAssets = new PrefabAsset[0];
    public Dictionary<string, GameObject> Attachments = new Dictionary<string, GameObject>();
}
