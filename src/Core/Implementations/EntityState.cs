/*
 * Tracks one entity's current action plus a set of boolean flags and movement, dash and aim
 * values, and publishes changes through two events. Each Update method writes the flags it owns
 * and raises OnStateChanged for each changed value. It then calls UpdateActionFromFlags, which
 * picks the single highest-priority action and passes it to SetAction. When the action actually
 * changes, SetAction rewrites every flag to match it and raises OnActionChanged. Dashing and
 * aiming lock out most other updates, and Dead is reached only by calling SetAction directly.
 */
using System;
using UnityEngine;
namespace Core.Implementations
{

    public class EntityState
    {
        public EntityAction CurrentAction { get; private set; }
        public bool IsMoving { get; private set; }
        public bool IsRunning { get; private set; }
        public bool IsJumping { get; private set; }
        public bool IsFalling { get; private set; }
        /// <summary>
        /// Starts true. Only the Dead action sets it false, and ResetAll does not restore it.
        /// </summary>
        private bool isAlive = true;
        public bool IsAlive
        {
            get
            {
                return isAlive;
            }
            private set
            {
                Debug.LogWarning("SetIsAlive");
                isAlive = value;
            }
        }
        public bool IsAttacking { get; private set; }
        public bool IsCrawling { get; private set; }
        public bool IsDashing { get; private set; }
        public bool IsAiming { get; private set; }

        public bool IsTakingDamage { get; private set; }
        /// <summary>
        /// These values have public setters and raise no events; the Update methods also write
        /// them, e.g. UpdateDash zeroes MoveSpeed while dashing.
        /// </summary>
        public float MoveSpeed { get; set; }
        public Vector2 MoveDirection { get; set; }
        public bool IsGrounded { get; set; }
        public float DashProgress { get; set; }
        public Vector2 DashDirection { get; set; }
        public Vector2 AimDirection { get; set; }
        public float AimChargeProgress { get; set; }
        /// <summary>
        /// Raised with (previous, new) only from SetAction, after the flags have been rewritten for
        /// the new action.
        /// </summary>
        public event Action<EntityAction, EntityAction> OnActionChanged;

        /// <summary>
        /// Carries a property name and its new value boxed as object, e.g. ("IsMoving", true) or
        /// ("AimDirection", a Vector2), so listeners switch on the name.
        /// </summary>
        public event Action<string, object> OnStateChanged;
        public void SetAction(EntityAction newAction)
        {
            // Repeating the current action does nothing: no events fire and the flags are not
            // rewritten. Combined flags such as IsJumping plus IsRunning therefore survive as long
            // as the chosen action stays the same.
            if (CurrentAction == newAction) return;

            var previousAction = CurrentAction;
            CurrentAction = newAction;

            // Flags are rewritten before the events fire, so handlers see flags that match the new
            // action.
            UpdateFlagsFromAction(newAction);

            // Debuging
            Debug.Log($"[PlayerAction] {previousAction} -> {newAction}");
            // Event
            OnActionChanged?.Invoke(previousAction, newAction);
            OnStateChanged?.Invoke("CurrentAction", newAction);
        }
        /// <summary>
        /// Clears every flag, then sets only those the action implies; Running sets both IsMoving
        /// and IsRunning, while Idle and any action without a case leave all false. Example:
        /// switching from Running to Jumping clears IsMoving and IsRunning.
        /// </summary>
        private void UpdateFlagsFromAction(EntityAction action)
        {
            IsMoving = false;
            IsRunning = false;
            IsJumping = false;
            IsFalling = false;
            IsAttacking = false;
            IsCrawling = false;
            IsDashing = false;
            IsAiming = false;
            IsTakingDamage = false;
            switch (action)
            {
                case EntityAction.Walking:
                    IsMoving = true;
                    break;
                case EntityAction.Running:
                    IsMoving = true;
                    IsRunning = true;
                    break;
                case EntityAction.Jumping:
                    IsJumping = true;
                    break;
                case EntityAction.Falling:
                    IsFalling = true;
                    break;
                case EntityAction.Attacking:
                    IsAttacking = true;
                    break;
                case EntityAction.Crawling:
                    IsCrawling = true;
                    break;
                case EntityAction.Dashing:
                    IsDashing = true;
                    break;
                case EntityAction.Aiming:
                    IsAiming = true;
                    break;
                case EntityAction.IsTakingDamage:
                    IsTakingDamage = true;
                    break;
                // UpdateActionFromFlags never chooses Dead, so only an outside SetAction call
                // reaches this case.
                case EntityAction.Dead:
                    Debug.LogWarning("DEAD");
                    IsAlive = false;
                    break;
            }
        }
        /// <summary>
        /// Ignored entirely while dashing or aiming, so speed and direction are not stored either.
        /// On an accepted call both are stored, but only the two flags raise events.
        /// </summary>
        public void UpdateMovement(bool isMoving, bool isRunning, float speed, Vector2 direction)
        {
            if (IsDashing || IsAiming) return;

            if (IsMoving != isMoving)
            {
                IsMoving = isMoving;
                OnStateChanged?.Invoke("IsMoving", isMoving);
            }
            if (IsRunning != isRunning)
            {
                IsRunning = isRunning;
                OnStateChanged?.Invoke("IsRunning", isRunning);
            }

            MoveSpeed = speed;
            MoveDirection = direction;

            UpdateActionFromFlags();
        }

        /// <summary>
        /// Has no dashing or aiming guard, and taking damage is the top priority in
        /// UpdateActionFromFlags, so damage takes over from any action. HitDirection and HitForce
        /// are published only on the call that turns the flag on, and only when a direction was
        /// passed.
        /// </summary>
        public void UpdateDamageble(bool isDamageble, Vector2? hitDirection = null, float hitForce = 0f)
        {
            if (IsTakingDamage != isDamageble)
            {
                IsTakingDamage = isDamageble;
                if (!isDamageble)
                {
                    Debug.Log("Stop Taking DMG FINAl");
                }
                OnStateChanged?.Invoke("IsTakingDamage", isDamageble);
                if (isDamageble && hitDirection.HasValue)
                {
                    OnStateChanged?.Invoke("HitDirection", hitDirection.Value);
                    OnStateChanged?.Invoke("HitForce", hitForce);
                }
            }

            UpdateActionFromFlags();
        }
        /// <summary>
        /// Unlike the other Update methods, this one re-evaluates the action only when at least one
        /// of the three values changed. IsGrounded is stored and published but never affects the
        /// chosen action.
        /// </summary>
        public void UpdateJump(bool isJumping, bool isFalling, bool isGrounded)
        {
            bool changed = false;

            // Don't update jumping or falling while dashing, aiming
            if (IsDashing || IsAiming) return;

            if (IsJumping != isJumping)
            {
                IsJumping = isJumping;
                OnStateChanged?.Invoke("IsJumping", isJumping);
                changed = true;
            }

            if (IsFalling != isFalling)
            {
                IsFalling = isFalling;
                OnStateChanged?.Invoke("IsFalling", isFalling);
                changed = true;
            }

            if (IsGrounded != isGrounded)
            {
                IsGrounded = isGrounded;
                OnStateChanged?.Invoke("IsGrounded", isGrounded);
                changed = true;
            }

            if (changed)
            {
                UpdateActionFromFlags();
            }
        }
        public void UpdateAttack(bool isAttacking)
        {
            // Don't update attack while dashing or aiming
            if (IsDashing || IsAiming) return;

            if (IsAttacking != isAttacking)
            {
                IsAttacking = isAttacking;
                OnStateChanged?.Invoke("IsAttacking", isAttacking);
            }
            UpdateActionFromFlags();
        }
        /// <summary>
        /// Crawling ranks below jumping and falling, so crawling while airborne still reports
        /// Jumping or Falling.
        /// </summary>
        public void UpdateCrawling(bool isCrawling)
        {
            // Don't update crawling while dashing or aiming
            if (IsDashing || IsAiming) return;

            if (IsCrawling != isCrawling)
            {
                IsCrawling = isCrawling;
                OnStateChanged?.Invoke("IsCrawling", isCrawling);
            }
            UpdateActionFromFlags();
        }
        /// <summary>
        /// Only aiming blocks a dash. While isDashing is true, the dash direction is copied into
        /// MoveDirection and MoveSpeed is forced to 0, so dash motion is read from DashDirection
        /// and DashProgress.
        /// </summary>
        public void UpdateDash(bool isDashing, Vector2 direction, float progress = 0f)
        {
            // Don't allow dashing while aiming
            if (IsAiming) return;

            if (IsDashing != isDashing)
            {
                IsDashing = isDashing;
                OnStateChanged?.Invoke("IsDashing", isDashing);
            }

            DashDirection = direction;
            DashProgress = progress;
            if (isDashing)
            {
                MoveDirection = direction;
                MoveSpeed = 0f;
            }

            UpdateActionFromFlags();
        }
        /// <summary>
        /// Aiming and attacking exclude each other, because UpdateAttack is in turn ignored while
        /// aiming. Turning aim off zeroes direction and charge without raising events for them.
        /// chargeProgress is stored as passed here, while UpdateAimCharge clamps.
        /// </summary>
        public void UpdateAim(bool isAiming, Vector2 direction, float chargeProgress = 0f)
        {
            // Don't allow aiming while dashing or attacking
            if (IsDashing || IsAttacking) return;

            // Update aiming state
            if (IsAiming != isAiming)
            {
                IsAiming = isAiming;
                OnStateChanged?.Invoke("IsAiming", isAiming);
            }

            // Update aim direction
            if (isAiming)
            {
                AimDirection = direction;
                AimChargeProgress = chargeProgress;
                OnStateChanged?.Invoke("AimDirection", direction);
                OnStateChanged?.Invoke("AimChargeProgress", chargeProgress);
            }
            else
            {
                AimDirection = Vector2.zero;
                AimChargeProgress = 0f;
            }

            UpdateActionFromFlags();
        }
        /// <summary>
        /// Both fine-grained aim setters do nothing unless aiming is already on, and neither
        /// re-evaluates the action.
        /// </summary>
        public void UpdateAimDirection(Vector2 direction)
        {
            if (!IsAiming) return;

            AimDirection = direction;
            OnStateChanged?.Invoke("AimDirection", direction);
        }

        public void UpdateAimCharge(float progress)
        {
            if (!IsAiming) return;

            // Clamped to the range 0 to 1, e.g. 1.3 becomes 1 and -0.2 becomes 0.
            AimChargeProgress = Mathf.Clamp01(progress);
            OnStateChanged?.Invoke("AimChargeProgress", AimChargeProgress);
        }
        /// <summary>
        /// Priority, highest first: taking damage, dashing, attacking, aiming, jumping, falling,
        /// crawling, running, walking, then Idle. Example: with IsFalling and IsRunning both true
        /// the result is Falling, and if that changes the action, SetAction then clears IsRunning.
        /// </summary>
        private void UpdateActionFromFlags()
        {
            if (IsTakingDamage)
            {
                SetAction(EntityAction.IsTakingDamage);
            }
            else if (IsDashing)
            {
                SetAction(EntityAction.Dashing);
            }
            else if (IsAttacking)
            {
                SetAction(EntityAction.Attacking);
            }
            else if (IsAiming)
            {
                SetAction(EntityAction.Aiming);
            }
            else if (IsJumping)
            {
                SetAction(EntityAction.Jumping);
            }
            else if (IsFalling)
            {
                SetAction(EntityAction.Falling);
            }
            else if (IsCrawling)
            {
                SetAction(EntityAction.Crawling);
            }
            else if (IsRunning)
            {
                SetAction(EntityAction.Running);
            }
            else if (IsMoving)
            {
                SetAction(EntityAction.Walking);
            }
            else
            {
                SetAction(EntityAction.Idle);
            }
        }

        /// <summary>
        /// Assigns CurrentAction directly instead of going through SetAction, so no events announce
        /// the reset. IsGrounded returns to true and IsAlive is left as it is.
        /// </summary>
        public void ResetAll()
        {
            CurrentAction = EntityAction.Idle;
            IsMoving = false;
            IsRunning = false;
            IsJumping = false;
            IsFalling = false;
            IsAttacking = false;
            IsCrawling = false;
            IsDashing = false;
            IsAiming = false;
            IsTakingDamage = false;
            MoveSpeed = 0f;
            MoveDirection = Vector2.zero;
            IsGrounded = true;
            DashProgress = 0f;
            DashDirection = Vector2.zero;
            AimDirection = Vector2.zero;
            AimChargeProgress = 0f;
        }

        /// <summary>
        /// Dash and aim lines appear only while those flags are set. P1 prints a fraction as a
        /// percentage with one decimal, so 0.5 shows as 50.0 with a culture-dependent percent sign.
        /// </summary>
        public string GetDebugString()
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"=== Player State ===");
            sb.AppendLine($"Action: {CurrentAction}");
            sb.AppendLine($"Moving: {IsMoving} | Running: {IsRunning} | Dashing: {IsDashing}");
            sb.AppendLine($"Jumping: {IsJumping} | Falling: {IsFalling} | Grounded: {IsGrounded}");
            sb.AppendLine($"Attacking: {IsAttacking} | Aiming: {IsAiming}");
            sb.AppendLine($"Crawling: {IsCrawling}");
            sb.AppendLine($"Speed: {MoveSpeed:F2}");
            sb.AppendLine($"Direction: {MoveDirection}");
            if (IsDashing)
            {
                sb.AppendLine($"Dash Progress: {DashProgress:P1}");
                sb.AppendLine($"Dash Direction: {DashDirection}");
            }
            if (IsAiming)
            {
                sb.AppendLine($"Aim Direction: {AimDirection}");
                sb.AppendLine($"Aim Charge: {AimChargeProgress:P1}");
            }
            return sb.ToString();
        }
    }
}
