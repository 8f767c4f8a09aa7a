/*
 * Lists the states an entity can be in, from idle movement through damage and death.
 */
namespace Core.Implementations
{
    public enum EntityAction
    {
        Idle,
        Walking,
        Running,
        Jumping,
        Falling,
        Attacking,
        Crawling,
        Dashing,
        Aiming,
        IsTakingDamage,
        Dead
    }
}
