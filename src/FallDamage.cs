/*
 * Fall thresholds for each character; ApplyFallDamage kills at DeathVelocityThreshold.
 */
using UnityEngine;

public class FallDamage : MonoBehaviour
{
    public float MaxFallHeight = 6;
    public float DeathVelocityThreshold = 12;
}
