/*
 * Each frame, copies the enemy's movement, attack, combo index, damage and life state into
 * Animator parameters, which drive the controller's transitions. IsTakingDamage is fed from
 * IsDamageble, and the names must match the Animator's parameters.
 */
using UnityEngine;
using UnityWrapper.Entity;

public class EnemyAnimatorController : MonoBehaviour
{
    [SerializeField] private EntityStateController enemyState;
    [SerializeField] private Animator animator;

    private void Update()
    {
        SetAnimationVariables();
    }

    private void SetAnimationVariables()
    {
        animator.SetBool("IsMoving", enemyState.IsMoving);
        animator.SetBool("IsRunning", enemyState.IsRunning);
        animator.SetBool("IsAttacking", enemyState.IsAttacking);
        animator.SetInteger("CurrentAttack", enemyState.CurrentAttackCombo);
        animator.SetBool("IsTakingDamage", enemyState.IsDamageble);
        animator.SetBool("IsAlive", enemyState.IsAlive);
    }
}
