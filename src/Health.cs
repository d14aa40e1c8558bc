/*
 * Tracks HP and reports to the behaviour: non-lethal damage calls OnDamage, and a lethal hit or a
 * direct kill sets HP to 0, freezes the behaviour and calls OnDie.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    public float MaxHp { get; set; } = 100;
    public float Hp { get; set; } = 100;
    public bool IsDead => Hp <= 0;
    private bool invincible;

    private CharacterBehaviour Behaviour => GetComponent<CharacterBehaviour>();

    public void SetInvincible(bool invincible) => this.invincible = invincible;

    /// <summary>Damage from an attacker: the behaviour hears of it, and the character dies at zero.</summary>
    public void TakeDamage(float damage, Transform attacker, DamageType type)
    {
        // A dead character takes no further damage, and an invincible one ignores all damage that
        // arrives through this path.
        if (IsDead || invincible) return;
        var param = new Parameters { ["DamageType"] = type, ["Attacker"] = attacker };
        // Lethal damage never calls OnDamage. With 100 HP, a hit of 25 leaves 75 and calls
        // OnDamage; with 25 HP, the same hit goes through Kill instead.
        if (Hp - damage <= 0)
        {
            Kill(attacker, type, true, param);
            return;
        }
        Hp -= damage;
        Behaviour.OnDamage(param);
    }

    /// <summary>Forced, the kill goes through invincibility.</summary>
    public void Kill(Transform killer, DamageType type, bool force = false, Parameters param = null)
    {
        // Calling Kill again after death does nothing, so OnDie is raised only once.
        if (IsDead || (invincible && !force)) return;
        Hp = 0;
        Behaviour.Freeze(true);
        Behaviour.OnDie(param ?? new Parameters { ["DamageType"] = type, ["Attacker"] = killer });
    }
}
