/*
 * Wraps one entity's serialized EntityState behind a MonoBehaviour, so movement, jump, attack,
 * crawl, dash, aim and damage updates all go through one component. EntityState's change
 * notifications are re-raised as a string-keyed OnStateChanged event for animation listeners.
 * Attack combo and progress and the two shooting flags live here rather than in EntityState and
 * raise their own events. Shooting and damage flags clear themselves on timers (Invoke and a
 * coroutine), so callers only ever switch them on.
 */
using Core.Implementations;
using System;
using System.Collections;
using UnityEngine;

namespace UnityWrapper.Entity
{
    public class EntityStateController : MonoBehaviour
    {
        [SerializeField] private EntityState _state = new EntityState();

        public bool IsMoving => _state.IsMoving;
        public bool IsRunning => _state.IsRunning;
        public bool IsJumping => _state.IsJumping;
        public bool IsFalling => _state.IsFalling;
        public bool IsAttacking => _state.IsAttacking;
        public bool IsCrawling => _state.IsCrawling;
        public bool IsGrounded => _state.IsGrounded;
        public bool IsDashing => _state.IsDashing;
        public bool IsAiming => _state.IsAiming;
        public float MoveSpeed => _state.MoveSpeed;
        /// <summary>
        /// Mirrors IsTakingDamage on the state, which UpdateDamagebleState sets and the recovery
        /// coroutine clears.
        /// </summary>
        public bool IsDamageble => _state.IsTakingDamage;
        public bool IsAlive => _state.IsAlive;
        public Vector2 MoveDirection => _state.MoveDirection;
        public EntityAction CurrentAction => _state.CurrentAction;
        public float DashProgress => _state.DashProgress;
        public Vector2 DashDirection => _state.DashDirection;
        public Vector2 AimDirection => _state.AimDirection;

        /// <summary>
        /// Set only by UpdateAttackState and zeroed by ResetAllStates.
        /// </summary>
        public int CurrentAttackCombo { get; private set; }
        public float AttackProgress { get; private set; }
        public bool IsShooting { get; private set; }
        public bool IsShootTriggered { get; private set; }
        public Vector2 ShootDirection { get; private set; } = Vector2.zero;
        /// <summary>
        /// Handle to the running recovery timer, kept so a new hit can stop it and restart the
        /// wait.
        /// </summary>
        private Coroutine _damageRecoveryCoroutine;


        // === События для анимаций ===
        public event Action<string, object> OnStateChanged;

        // === Методы обновления состояния ===
        protected virtual void Awake()
        {
            // Подписываемся на изменения в EntityState
            if (_state != null)
            {
                // Forwards each EntityState notification unchanged, so listeners need to subscribe
                // only here; updates made before Awake are not forwarded.
                _state.OnStateChanged += (prop, val) => OnStateChanged?.Invoke(prop, val);
            }
        }

        public void UpdateMovementState(bool isMoving, bool isRunning, float speed, Vector2 direction)
        {
            if (_state != null)
                _state.UpdateMovement(isMoving, isRunning, speed, direction);
        }

        public void UpdateJumpState(bool isJumping, bool isFalling, bool isGrounded)
        {
            if (_state != null)
                _state.UpdateJump(isJumping, isFalling, isGrounded);
        }

        /// <summary>
        /// comboStep and progress are stored even when _state is null, and AttackCombo then
        /// AttackProgress are always raised after the state update.
        /// </summary>
        public void UpdateAttackState(bool isAttacking, int comboStep = 0, float progress = 0f)
        {
            if (_state != null)
                _state.UpdateAttack(isAttacking);

            // Обновляем свои свойства
            CurrentAttackCombo = comboStep;
            AttackProgress = progress;

            //Отправляем доп. события о комбо и прогрессе атаки
            OnStateChanged?.Invoke("AttackCombo", comboStep);
            OnStateChanged?.Invoke("AttackProgress", progress);
        }

        public void UpdateCrawlingState(bool isCrawling)
        {
            if (_state != null)
                _state.UpdateCrawling(isCrawling);
        }

        public void UpdateDashState(bool isDashing, Vector2 direction, float progress = 0f)
        {
            if (_state != null)
                _state.UpdateDash(isDashing, direction, progress);
        }

        public void UpdateAimState(bool isAiming, Vector2 direction)
        {
            if (_state != null)
                _state.UpdateAim(isAiming, direction);

            //Отправляем событие изменения прицела
            OnStateChanged?.Invoke("IsAiming", isAiming);
            // AimDirection is only announced while aiming, so lowering the aim sends IsAiming
            // false on its own.
            if (isAiming)
                OnStateChanged?.Invoke("AimDirection", direction);
        }

        /// <summary>
        /// Ignored unless already aiming, so UpdateAimState(true, ...) has to come first.
        /// </summary>
        public void UpdateAimDirection(Vector2 direction)
        {
            if (_state != null && _state.IsAiming)
            {
                _state.UpdateAimDirection(direction);
                OnStateChanged?.Invoke("AimDirection", direction);
            }
        }

        /// <summary>
        /// Only sets the action to Dead; timers and this component's shooting flags are left as
        /// they are.
        /// </summary>
        public void Dead()
        {
            Debug.Log("DEADDEADDEADDEADDEADDEADDEADDEADDEADDEADDEAD");
            _state.SetAction(EntityAction.Dead);
        }

        /// <summary>
        /// A shot is a short pulse: true raises Shoot with the direction and schedules
        /// ResetShootState 0.1 s later. Each true call queues its own reset, so two shots 0.05 s
        /// apart are cleared 0.1 s after the first. False just stores the values with no event.
        /// </summary>
        public void UpdateShootState(bool isShooting, Vector2 direction)
        {
            IsShooting = isShooting;
            ShootDirection = direction;

            //Отправляем событие выстрела
            if (isShooting)
                OnStateChanged?.Invoke("Shoot", direction);

            if (isShooting)
                Invoke(nameof(ResetShootState), 0.1f);
        }

        /// <summary>
        /// Marks the moment an attack fires and clears 0.5 s later; ShootDirection is overwritten
        /// only when triggered is true.
        /// </summary>
        public void SetShootTriggered(bool triggered, Vector2 direction = default)
        {
            IsShootTriggered = triggered;
            if (triggered)
            {
                ShootDirection = direction;
                OnStateChanged?.Invoke("ShootTriggered", direction);//Срабатывает в моментом атаки
            }
            if (triggered)
                Invoke(nameof(ResetShootTriggered), 0.5f);
        }

        /// <summary>
        /// hitDirection and hitForce go to EntityState, while hitDuration only sets the recovery
        /// wait. Each hit restarts the wait: a 0.5 s hit at t=0 followed by another 0.5 s hit at
        /// t=0.3 ends damage at t=0.8. Does nothing when _state is null.
        /// </summary>
        public void UpdateDamagebleState(bool isDamageble, Vector2? hitDirection = null, float hitForce = 0f, float hitDuration = 0f)
        {
            if (_state != null)
            {
                _state.UpdateDamageble(isDamageble, hitDirection, hitForce);

                // Запускаем корутину для автоматического сброса
                if (isDamageble)
                {
                    if (_damageRecoveryCoroutine != null)
                        StopCoroutine(_damageRecoveryCoroutine);

                    _damageRecoveryCoroutine = StartCoroutine(DamageRecoveryCoroutine(hitDuration));
                }
            }


        }

        private IEnumerator DamageRecoveryCoroutine(float duration)
        {
            Debug.Log("Is Taking Damage");
            // Counts scaled time, so with Time.timeScale at 0 the entity stays in the damaged
            // state.
            yield return new WaitForSeconds(duration);

            Debug.Log("Start End DMG");
            // Сбрасываем TakingDMG
            UpdateDamagebleState(false);
            _damageRecoveryCoroutine = null;

        }

        private void ResetShootTriggered() => IsShootTriggered = false;
        private void ResetShootState()
        {
            IsShooting = false;
            ShootDirection = Vector2.zero;
        }
        /// <summary>
        /// Clears EntityState, the combo fields and any pending damage recovery; IsShooting and
        /// IsShootTriggered are left to their own timers.
        /// </summary>
        public void ResetAllStates()
        {
            if (_state != null)
                _state.ResetAll();

            // Сбрасываем свои свойства
            CurrentAttackCombo = 0;
            AttackProgress = 0f;

            if (_damageRecoveryCoroutine != null)
            {
                StopCoroutine(_damageRecoveryCoroutine);
                _damageRecoveryCoroutine = null;
            }
        }
    }

}
