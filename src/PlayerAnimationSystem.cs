/*
 * Each frame, copies the player's state into Animator parameters: movement, attack, combo index,
 * aiming, shooting, damage and life. Some names differ from their sources: IsAim takes IsAiming,
 * IsShooting takes IsShootTriggered, and IsSliding takes IsDashing.
 */
using UnityEngine;
using UnityWrapper.Entity;

public class PlayerAnimationSystem : MonoBehaviour
{
    [SerializeField] private EntityStateController playerState;
    [SerializeField] private Animator animator;

    private void Update()
    {
        SetAnimationVariables();
    }

    private void SetAnimationVariables()
    {
        animator.SetBool("IsMoving", playerState.IsMoving);
        animator.SetBool("IsRunning", playerState.IsRunning);
        animator.SetBool("IsAttacking", playerState.IsAttacking);
        animator.SetInteger("CurrentAttack", playerState.CurrentAttackCombo);
        animator.SetBool("IsAim", playerState.IsAiming);
        animator.SetBool("IsShooting", playerState.IsShootTriggered);
        animator.SetBool("IsSliding", playerState.IsDashing);
        animator.SetBool("IsTakingDamage", playerState.IsDamageble );
        animator.SetBool("IsAlive", playerState.IsAlive );
    }

}
