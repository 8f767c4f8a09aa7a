/*
 * Health contract: take damage as a raw amount with an optional source or from an IAttacked,
 * receive knockback, and die.
 */
using UnityEngine;

namespace Core.Interfaces
{
    public interface IDamageable
    {
        float CurrentHealth { get; }
        float MaxHealth { get; }
        bool IsAlive { get; }
        float HeartingDuration { get; }

        void TakeDamage(float damage, GameObject source = null);
        void TakeDamage(IAttacked attacker);

        void ApplyKnockback(Vector2 direction, float force);


        void Die();
    }
}
