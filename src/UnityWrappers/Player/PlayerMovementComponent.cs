/*
 * Reads input every frame and drives the player's walking and running, dash, a three-step melee
 * combo, charge-and-release shooting, inventory toggling and a hidden stealth mode. Update runs
 * the input handlers, then at most once per _updateInterval pushes only changed movement, dash and
 * aim values to EntityStateController, and rotates the player every frame. FixedUpdate copies
 * Movement's velocity into the Rigidbody2D only when the state machine is free and no attack or
 * aim is running, or while dashing. The flags _isAttacking, _isAiming and InSteals, plus the
 * controller's IsShootTriggered, keep the handlers from overlapping. Every state machine change,
 * including the ones made by the inventory toggle, calls StopImmediately, which clears combat, aim
 * and dash state together.
 */
using System.Collections;
using Core.Implementations;
using Core.Interfaces;
using Core.Services;
using UnityEngine;
using UnityWrapper.Entity;
using UnityWrapper.Player;
using UnityWrappers.GameMechanics.Combat;

namespace UnityWrappers.Player
{
    public class PlayerMovementComponent : MonoBehaviour, ISteals
    {
        /// <summary>
        /// These values are passed by value into Movement once in Awake, so later Inspector edits
        /// do not reach the running Movement.
        /// </summary>
        [Header("Movement Settings")]
        [SerializeField] private float _speed = 3f;
        [SerializeField] private float _runSpeed = 6f;
        [SerializeField] private float _acceleration = 12f;
        [SerializeField] private float _deceleration = 18f;
        
        [Header("Dash Settings")]
        [SerializeField] private bool _canDash = true;
        [SerializeField] private float _dashDistance = 5f;
        [SerializeField] private float _dashDuration = 0.2f;
        [SerializeField] private float _dashCooldown = 1f;
        [SerializeField] private AnimationCurve _dashCurve;

        /// <summary>
        /// Seconds, counted from the start of the previous attack, in which another press advances
        /// the combo; ResetComboCoroutine also waits this long.
        /// </summary>
        [Header("Combo Attack Settings")]
        [SerializeField] private float _comboWindow = 0.5f;
    
        /// <summary>
        /// Step 1 values are also the fallback for any step outside 1 to 3.
        /// </summary>
        [Header("Attack 1")]
        [SerializeField] private float _attack1Damage = 10f;
        [SerializeField] private float _attack1Radius = 1.5f;
        [SerializeField] private float _attack1Duration = 0.2f;
        [SerializeField] private float _attack1Knockback = 5f;
    
        [Header("Attack 2")]
        [SerializeField] private float _attack2Damage = 12f;
        [SerializeField] private float _attack2Radius = 1.5f;
        [SerializeField] private float _attack2Duration = 0.2f;
        [SerializeField] private float _attack2Knockback = 6f;
    
        [Header("Attack 3")]
        [SerializeField] private float _attack3Damage = 15f;
        [SerializeField] private float _attack3Radius = 2f;
        [SerializeField] private float _attack3Duration = 0.3f;
        [SerializeField] private float _attack3Knockback = 8f;
        
        [Header("Shoot Settings")]
        [SerializeField] private GameObject _projectilePrefab;
        [SerializeField] private Transform _shootPoint;
        [SerializeField] private float _shootForce = 15f;
        /// <summary>
        /// Spread angles are in degrees on either side of the aim direction and are lerped over
        /// _spreadChargeTime; with the defaults of 15 and 0, holding aim for the full second
        /// narrows the cone from ±15° to a straight shot.
        /// </summary>
        [SerializeField] private float _minSpread = 15f;
        [SerializeField] private float _maxSpread;
        [SerializeField] private float _spreadChargeTime = 1f;
        /// <summary>
        /// Measured from _lastShootTime, both for starting to aim and for firing.
        /// </summary>
        [SerializeField] private float _shootCooldown = 0.5f;
        [SerializeField] private float _shootDamage = 10f;

        [Header("Visual")]
        [SerializeField] private LayerMask _targetLayers;
        [SerializeField] private float _attackOffset = 0.8f;

        private Rigidbody2D _rigidbody;
        private Movement _move;
        private SmoothRotation _rotation;
        private PlayerStateMachine _stateMachine;
        private EntityStateController _stateController;
        
        /// <summary>
        /// Last non-zero movement direction; it feeds facing, melee side, aim, shot direction and
        /// the dash fallback, and starts pointing right so an idle player faces right.
        /// </summary>
        private Vector2 _lastDirection = Vector2.right;
        private bool _isAttacking = false;
        private int _currentComboStep = 0;
        private float _lastAttackTime = 0f;
        private Coroutine _attackCoroutine;
        
        private bool _isAiming = false;
        private bool _shootCancelled = false;
        private float _currentChargeTime = 0f;
        private float _lastShootTime = 0f;
        
        /// <summary>
        /// Values last sent to the state controller, kept so UpdateEntityState can send only
        /// changes.
        /// </summary>
        private bool _lastIsMoving = false;
        private bool _lastIsRunning = false;
        private bool _lastIsDashing = false;
        private float _lastSpeed = 0f;
        private float _lastDashProgress = 0f;
        
        /// <summary>
        /// The push uses a strict greater-than, so at 60 fps it happens roughly every third or
        /// fourth frame.
        /// </summary>
        private float _updateInterval = 0.05f;
        private float _lastUpdateTime = 0f;

        private SpriteRenderer[] _spriteRenderers;
        private Material[] _originalMaterials;
        
        /// <summary>
        /// Includes inactive children, so hiding and showing in stealth covers every child sprite.
        /// </summary>
        private SpriteRenderer[] _allSprites;
        
        /// <summary>
        /// While true, every input handler returns early, so movement, dash, attack, aim and
        /// inventory input are all ignored; rotation still runs.
        /// </summary>
        public bool InSteals { get; private set; } = false;
        private bool _isStealthTransitioning = false;

        /// <summary>
        /// Builds Movement from the serialized settings and caches sibling components and every
        /// child SpriteRenderer.
        /// </summary>
        private void Awake()
        {
            GamepadService.Initialize(this);
            _move = new Movement(_speed, _runSpeed, _acceleration, _deceleration, 
                                _dashDistance, _dashDuration, _dashCooldown, _dashCurve);
            _stateMachine = GetComponent<PlayerStateMachine>();
            _stateController = GetComponent<EntityStateController>();
            _rigidbody = GetComponent<Rigidbody2D>();
            _rotation = new SmoothRotation(10);
            
            _allSprites = GetComponentsInChildren<SpriteRenderer>(true);
        }
        private void Start()
        {
            if (_stateMachine != null)
            {
                // StopImmediately runs on every state change, resetting combat, aim and dash
                // whenever the state machine switches.
                _stateMachine.OnStateChanged += StopImmediately;
            }
        }

        private void OnDestroy()
        {
            if (_stateMachine != null)
            {
                // Unsubscribing keeps the state machine from calling back into a destroyed
                // component.
                _stateMachine.OnStateChanged -= StopImmediately;
            }
        }

        private void Update()
        {
            // A dead player gets no input, no state push and no rotation.
            if (!_stateController.IsAlive)
                return;

            HandleInputMovement();
            HandleInventoryInput();
            HandleDashInput();
            HandleAttackInput();
            HandleAimAndShootInput();
            
            // Throttled push of the current state; the comparisons inside UpdateEntityState then
            // drop values that did not change.
            if (_stateController != null && _move != null && 
                Time.time - _lastUpdateTime > _updateInterval)
            {
                UpdateEntityState();
                _lastUpdateTime = Time.time;
            }
            
            Rotation();
        }

        /// <summary>
        /// Runs on the physics step. In the fallback branch only horizontal velocity is zeroed and
        /// vertical velocity is kept, so gravity still acts while attacking, aiming or in a
        /// non-free state.
        /// </summary>
        private void FixedUpdate()
        {
            if (_stateMachine == null) return;
            
            if (_move != null)
                _move.UpdateTargetVelocity(transform);
            
            if (_stateMachine.IsFree && !_isAttacking && !_isAiming)
            {
                ApplyMovement();
            }
            else if (_move.IsDashing)
            {
                ApplyMovement();
            }
            else if (_rigidbody != null)
            {
                _rigidbody.velocity = new Vector2(0, _rigidbody.velocity.y);
            }
        }
        
        /// <summary>
        /// A press during an attack is dropped rather than queued, because _isAttacking blocks it;
        /// the next combo step can only start after the current coroutine ends.
        /// </summary>
        private void HandleAttackInput()
        {
            if (InSteals)
                return;
            
            if (_stateMachine == null || !_stateMachine.IsFree || 
                _move.IsDashing || _isAttacking || _isAiming || _stateController.IsShootTriggered)
                return;
    
            if (InputReader.IsAttackPressed())
                PerformAttack();
        }

        private void PerformAttack()
        {
            // (step % 3) + 1 cycles 1→2→3→1; for example, an attack starting at t=0 followed by a
            // press at t=0.4 with a 0.5 window gives step 2, and a press at t=0.6 restarts at step
            // 1.
            if (_currentComboStep > 0 && Time.time - _lastAttackTime <= _comboWindow)
                _currentComboStep = (_currentComboStep % 3) + 1;
            else
                _currentComboStep = 1;
            
            // Only one attack coroutine runs at a time.
            if (_attackCoroutine != null)
                StopCoroutine(_attackCoroutine);
            
            // Movement is halted so the attack starts from a standstill.
            _move.StopImmediately();
            
            _attackCoroutine = StartCoroutine(AttackCoroutine(_currentComboStep));
        }

        /// <summary>
        /// The hit lands 30% of the way into the attack and the remaining 70% is recovery; for
        /// attack 3 (0.3 s) damage is dealt at 0.09 s and the attack ends at 0.3 s.
        /// </summary>
        private IEnumerator AttackCoroutine(int comboStep)
        {
            _isAttacking = true;
            // Set at the start of the attack, so the combo window counts from the attack's start,
            // not its end.
            _lastAttackTime = Time.time;
            
            float damage, radius, duration, knockback;
            GetAttackParameters(comboStep, out damage, out radius, out duration, out knockback);
            
            _stateController?.UpdateAttackState(true, comboStep, 0f);
            
            yield return new WaitForSeconds(duration * 0.3f);
            
            DealDamage(damage, radius, knockback);
            
            yield return new WaitForSeconds(duration * 0.7f);
            
            _stateController?.UpdateAttackState(false, 0, 0f);
            _isAttacking = false;
            _attackCoroutine = null;
            
            // Each finished attack starts its own reset timer.
            StartCoroutine(ResetComboCoroutine());
        }

        private void GetAttackParameters(int step, out float damage, out float radius, out float duration, out float knockback)
        {
            switch (step)
            {
                case 1:
                    damage = _attack1Damage; radius = _attack1Radius; 
                    duration = _attack1Duration; knockback = _attack1Knockback;
                    break;
                case 2:
                    damage = _attack2Damage; radius = _attack2Radius; 
                    duration = _attack2Duration; knockback = _attack2Knockback;
                    break;
                case 3:
                    damage = _attack3Damage; radius = _attack3Radius; 
                    duration = _attack3Duration; knockback = _attack3Knockback;
                    break;
                default:
                    damage = _attack1Damage; radius = _attack1Radius; 
                    duration = _attack1Duration; knockback = _attack1Knockback;
                    break;
            }
        }
        
        private void DealDamage(float damage, float radius, float knockback)
        {
            // Facing comes from the sign of the horizontal direction; a purely vertical direction
            // counts as facing right.
            float facingDir = _lastDirection.x != 0 ? Mathf.Sign(_lastDirection.x) : 1f;
            Vector2 attackPos = (Vector2)transform.position + new Vector2(_attackOffset * facingDir, 0);
            // Only colliders on _targetLayers inside the circle are considered; the player's own
            // object is skipped below.
            Collider2D[] hits = Physics2D.OverlapCircleAll(attackPos, radius, _targetLayers);
            
            foreach (Collider2D hit in hits)
            {
                if (hit.gameObject == gameObject) continue;
                
                IDamageable damageable = hit.GetComponent<IDamageable>();
                if (damageable != null)
                {
                    damageable.TakeDamage(damage, gameObject);
                    // Knockback points from the player's centre to the target's centre, not along
                    // the facing direction; if both centres coincide, normalized returns a zero
                    // vector and the push has no direction.
                    Vector2 knockbackDir = (hit.transform.position - transform.position).normalized;
                    damageable.ApplyKnockback(knockbackDir, knockback);
                }
            }
        }

        private IEnumerator ResetComboCoroutine()
        {
            yield return new WaitForSeconds(_comboWindow);
            
            // Both checks stop an older timer from clearing a newer combo: an attack at 0 s
            // schedules a check at 0.5 s after it ends, but if another attack started at 0.4 s,
            // only 0.1 s has passed since it, so the step is kept.
            if (!_isAttacking && Time.time - _lastAttackTime >= _comboWindow)
                _currentComboStep = 0;
        }
        
        /// <summary>
        /// Movement state is sent only when not dashing, attacking or aiming, and only if speed or
        /// direction moved by more than 0.01 or a flag flipped. Dash state is sent when dashing
        /// starts or stops, or when progress moves by more than 0.01.
        /// </summary>
        private void UpdateEntityState()
        {
            bool isMoving = _move.IsMoving;
            bool isRunning = _move.IsRunning;
            bool isDashing = _move.IsDashing;
            float currentSpeed = _move.CurrentVelocity.magnitude;
            Vector2 moveDir = _move.CurrentVelocity.normalized;
            float dashProgress = _move.GetDashProgress();

            if (!isDashing && !_isAttacking && !_isAiming)
            {
                bool movementChanged = isMoving != _lastIsMoving ||
                                       isRunning != _lastIsRunning ||
                                       Mathf.Abs(currentSpeed - _lastSpeed) > 0.01f ||
                                       Vector2.Distance(moveDir, _lastDirection) > 0.01f;

                if (movementChanged)
                    _stateController.UpdateMovementState(isMoving, isRunning, currentSpeed, moveDir);
            }

            // Kept after the comparison above, so a turn at the same speed counts as a change.
            if (moveDir.magnitude > 0.01f)
                _lastDirection = moveDir;

            if (isDashing != _lastIsDashing ||
                (isDashing && Mathf.Abs(dashProgress - _lastDashProgress) > 0.01f))
                _stateController.UpdateDashState(isDashing, _move.DashDirection, dashProgress);
            
            // Aim is re-sent on every throttled tick while aiming, so the aim direction follows
            // _lastDirection.
            if (_isAiming)
                _stateController.UpdateAimState(true, _lastDirection);

            // Snapshots are stored even when the movement push was skipped, so after a dash or
            // attack, only values that differ from the latest snapshot trigger a push.
            _lastIsMoving = isMoving;
            _lastIsRunning = isRunning;
            _lastIsDashing = isDashing;
            _lastSpeed = currentSpeed;
            _lastDashProgress = dashProgress;
        }

        private void Rotation()
        {
            if (_stateController == null) return; 
            // Rotation follows the controller's MoveDirection, not _lastDirection, easing toward
            // it each frame.
            _rotation.Rotate(_stateController.MoveDirection);
            _rotation.UpdateRotation(transform);
        }
        
        private void HandleInputMovement()
        {
            if(InSteals)
                return;

            // Movement input is ignored during dashes, attacks, aiming, non-free states and a
            // triggered shot, so Movement keeps whatever it last received.
            if (_move == null || _move.IsDashing || _isAttacking || _isAiming || 
                !_stateMachine.IsFree || _stateController.IsShootTriggered)
                return;

            Vector2 input = InputReader.GetMovementInput();
            bool runPressed = InputReader.IsRunPressed();

            if (Input.GetButtonDown("Running")) 
            {
                Debug.Log("Running button pressed (стик нажат)");
            }

            _move.Move(input, runPressed);
        }
        
        /// <summary>
        /// Toggles the inventory. Closing always returns the state machine to Free, while opening
        /// is allowed only from the Free or Inventory state. Either change fires OnStateChanged and
        /// so StopImmediately.
        /// </summary>
        private void HandleInventoryInput()
        {
            if (!InputReader.IsInventoryPressed()) return;
            
            if (InSteals) return;
            
            // The inventory owner is looked up on each press; without one, a warning is logged and
            // nothing changes.
            var player = GetComponent<PlayerInteractorComponent>();
            
            IInventoryOwner inventory = player?.InventoryOwner;
            if (inventory == null)
            {
                Debug.LogWarning("Player inventory not found!");
                return;
            }

            if (UIManager.Instance.IsInventoryOpened)
            {
                UIManager.Instance.HideInventoryUI();
                if (_stateMachine != null)
                {
                    _stateMachine.ChangeState(AllEntityStates.Free);
                }
            }
            else
            {
                if (_stateMachine != null)
                {
                    if (_stateMachine.IsFree || _stateMachine.IsInventory)
                    {
                        UIManager.Instance.ShowInventory(inventory);
                        if (_stateMachine != null)
                        {
                            _stateMachine.ChangeState(AllEntityStates.Inventory);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Aiming starts only when CanAim passes, aim is pressed and the cooldown has elapsed.
        /// While aiming, charge time accumulates each frame, and in a single frame a cancel wins
        /// over a release. A release fires and then ends aiming.
        /// </summary>
        private void HandleAimAndShootInput()
        {
            if (InSteals)
                return;
            
            if (_move.IsDashing) return;
            
            if (!_isAiming && CanAim() && 
                InputReader.IsAimPressed() && Time.time >= _lastShootTime + _shootCooldown)
                StartAiming();
            
            if (_isAiming)
            {
                _currentChargeTime += Time.deltaTime;
                
                if (InputReader.IsCancelPressed())
                {
                    CancelAiming();
                    return;
                }
                
                if (InputReader.IsAimReleased())
                {
                    PerformShoot();
                    EndAiming(false);
                    return;
                }
            }
        }
        
        private void HandleDashInput()
        {
            if (InSteals)
                return;
            
            if (!_canDash || _move == null || 
                _stateMachine == null || !_stateMachine.IsFree || 
                _stateController.IsShootTriggered) return;

            if (_stateController.IsDashing || _isAttacking || _isAiming) return;

            if (InputReader.IsDashPressed() && _move.CanDash())
            {
                // The chosen direction is negated, so the dash goes opposite to the stick or
                // facing direction.
                Vector2 dashDirection = GetDashDirection() * -1;
                // Velocity is cleared first so leftover run speed does not add to the dash.
                _rigidbody.velocity = Vector2.zero;
                _move.StartDash(dashDirection, transform);
            }
        }
        
        /// <summary>
        /// Picks the dash direction in priority order: stick input above a 0.1 deadzone
        /// (normalised), then the controller's MoveDirection, then _lastDirection.
        /// </summary>
        private Vector2 GetDashDirection()
        {
            Vector2 input = InputReader.GetMovementInput();
            
            if (input.magnitude > 0.1f)
                return input.normalized;
            
            if (_stateController != null && _stateController.MoveDirection.magnitude > 0.1f)
                return _stateController.MoveDirection;
            
            return _lastDirection;
        }

        private void ApplyMovement()
        {
            if (_rigidbody != null && _move != null)
            {
                // During a dash the Rigidbody2D is pinned to the transform with no velocity and no
                // gravity, so it adds no motion of its own.
                if (_move.IsDashing)
                {
                    _rigidbody.MovePosition(transform.position);
                    _rigidbody.velocity = Vector2.zero;
                    _rigidbody.gravityScale = 0f;
                }
                else
                {
                    // Only horizontal velocity comes from Movement; vertical velocity stays with
                    // the physics, and gravity scale is set back to 1.
                    _rigidbody.velocity = new Vector2(_move.CurrentVelocity.x, _rigidbody.velocity.y);
                    _rigidbody.gravityScale = 1f;
                }
            }
        }

        /// <summary>
        /// Clears every transient action: movement, dash, attack and aim state on the controller,
        /// the attack coroutine, aiming, charge and combo step. Restoring gravity to 1 matters when
        /// a dash is interrupted while gravity is 0.
        /// </summary>
        private void StopImmediately()
        {
            if (_move != null)
                _move.StopImmediately();
            
            if (_rigidbody != null)
            {
                _rigidbody.velocity = Vector2.zero;
                _rigidbody.gravityScale = 1f;
            }
            
            if (_stateController != null)
            {
                _stateController.UpdateDashState(false, Vector2.zero, 0f);
                _stateController.UpdateAttackState(false, 0, 0f);
                _stateController.UpdateAimState(false, Vector2.zero);
            }

            if (_attackCoroutine != null)
                StopCoroutine(_attackCoroutine);
            
            if (_isAiming)
                EndAiming(true);
            
            _isAttacking = false;
            _isAiming = false;
            _shootCancelled = false;
            _currentChargeTime = 0f;
            _currentComboStep = 0;
        }
        
        /// <summary>
        /// The charge timer restarts at zero and the player is brought to a halt before the aim
        /// state is sent.
        /// </summary>
        private void StartAiming()
        {
            _isAiming = true;
            _shootCancelled = false;
            _currentChargeTime = 0f;
            
            if (_move != null)
                _move.StopImmediately();
            
            if (_rigidbody != null)
                _rigidbody.velocity = Vector2.zero;
            
            _stateController?.UpdateAimState(true, _lastDirection);
            
            Debug.Log("[PlayerMovement] Started aiming");
        }
        
        private float GetCurrentSpread()
        {
            // With _spreadChargeTime 1, _minSpread 15 and _maxSpread 0, a 0.5 s charge gives 7.5°.
            // If _spreadChargeTime is 0, a positive charge divides to infinity and clamps to 1, so
            // _maxSpread applies at once.
            float chargeRatio = Mathf.Clamp01(_currentChargeTime / _spreadChargeTime);
            return Mathf.Lerp(_minSpread, _maxSpread, chargeRatio);
        }

        private Vector2 GetShootDirection()
        {
            Vector2 baseDirection = _lastDirection;
            if (baseDirection.magnitude < 0.01f)
                baseDirection = Vector2.right;

            float currentSpread = GetCurrentSpread();
            if (currentSpread > 0f)
            {
                // The offset is uniform within ±spread degrees around the base angle; a base of
                // (0,1) is 90°, so a 7.5° spread yields an angle between 82.5° and 97.5°.
                float randomAngle = Random.Range(-currentSpread, currentSpread);
                float baseAngle = Mathf.Atan2(baseDirection.y, baseDirection.x) * Mathf.Rad2Deg;
                float finalAngle = baseAngle + randomAngle;
                return new Vector2(Mathf.Cos(finalAngle * Mathf.Deg2Rad), 
                                  Mathf.Sin(finalAngle * Mathf.Deg2Rad)).normalized;
            }
            return baseDirection.normalized;
        }
        
        private void PerformShoot()
        {
            // Returns without firing after a cancel or inside the cooldown.
            if (_shootCancelled || Time.time < _lastShootTime + _shootCooldown)
                return;
            
            Vector2 shootDirection = GetShootDirection();

            if (_projectilePrefab != null && _shootPoint != null)
            {
                GameObject projectile = Instantiate(_projectilePrefab, _shootPoint.position, Quaternion.identity);
                projectile.transform.rotation = Quaternion.Euler(0, 0, 90f);
                Rigidbody2D rb = projectile.GetComponent<Rigidbody2D>();
                if (rb != null)
                    rb.velocity = shootDirection * _shootForce / 3;
                
                BulletWrapper bullet = projectile.GetComponent<BulletWrapper>();
                bullet.ParentObj = gameObject;
                bullet.Damage = _shootDamage;
                
                Debug.Log($"[PlayerMovement] Projectile spawned at {_shootPoint.position} with velocity {shootDirection * _shootForce}");
            }
            else
            {
                Debug.LogError($"[PlayerMovement] Cannot shoot! ProjectilePrefab: {_projectilePrefab != null}, ShootPoint: {_shootPoint != null}");
            }
            
            // Cooldown and the shoot state are set even when the prefab or shoot point is missing,
            // so a shot that fails still starts the cooldown. IsShootTriggered then blocks
            // movement, dash, attack and aim handlers for as long as the controller reports it.
            _lastShootTime = Time.time;
            _stateController?.UpdateShootState(true, shootDirection);
            _stateController?.SetShootTriggered(true, shootDirection);
        }
        
        private void CancelAiming()
        {
            if (!_isAiming) return;
            // The flag makes PerformShoot return; StartAiming clears it on the next aim.
            _shootCancelled = true;
            EndAiming(true);
        }
        
        private void EndAiming(bool wasCancelled)
        {
            _isAiming = false;
            _currentChargeTime = 0f;
            
            // Resets the charge and clears aim state on the controller; the next aim begins from
            // zero spread charge.
            _stateController?.UpdateAimState(false, Vector2.zero);
        }
        
        private bool CanAim()
        {
            // Uses the same gates as attacks: free state, no attack, no dash and no triggered
            // shot.
            if (_stateMachine == null || _stateController.IsShootTriggered) return false;
            return _stateMachine.IsFree && !_isAttacking && !_move.IsDashing;
        }

        /// <summary>
        /// The parameter shadows Component.transform, so `transform` here is the hiding spot and
        /// `gameObject.transform` is the player. Repeated calls are ignored. The state machine is
        /// not changed; hiding only sets InSteals, stops Movement and hides every child sprite.
        /// </summary>
        public void GoToSteals(Transform transform)
        {
            if (InSteals)
                return;

            InSteals = true;
            
            gameObject.transform.position = transform.position;

            _move.Stop();
            
            foreach (var sprite in _allSprites)
            {
                sprite.enabled = false;
            }
        
            Debug.Log("[Player] В режиме пряток");
        }
        
        /// <summary>
        /// Re-enables every cached sprite, including any that were disabled before hiding. The
        /// player stays at the hiding spot's position.
        /// </summary>
        public void ExitSteals()
        {
            if (!InSteals)
                return;

            InSteals = false;
            
            _move.Stop();

            foreach (var sprite in _allSprites)
            {
                sprite.enabled = true;
            }
        
            Debug.Log("[Player] Вышел из пряток");
        }
    }
}
