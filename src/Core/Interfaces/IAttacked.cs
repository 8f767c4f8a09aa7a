/*
 * Damage source contract: damage amount, owning object, and undirected or directed attack.
 */
using UnityEngine;

namespace Core.Interfaces
{
    public interface IAttacked
    {
        float DamagePoints { get; }
        GameObject Owner { get; }

        void Attack();
        void Attack(Vector2 direction);
    }
}
