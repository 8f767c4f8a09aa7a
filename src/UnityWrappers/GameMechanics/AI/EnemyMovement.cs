/*
 * Moves a 2D enemy horizontally by copying a Movement model's velocity into a Rigidbody2D on each
 * physics step, while the body keeps its own vertical velocity. Patrol walks back and forth
 * between two X bounds fixed in Awake around a center point, pausing at each bound in a coroutine
 * before reversing. Chase and the stop methods are called from outside and cancel any such pause.
 * _isPatrolling, _isPaused and _isWaitingForFlip together decide whether Patrol may act, and
 * _currentDirection, kept horizontal with length 0 or 1, drives both the Movement commands and the
 * sprite's facing. Movement state is pushed to an optional EntityStateController after each
 * physics step and each stop.
 */
using Core.Implementations;
using UnityEngine;
using UnityWrapper.Entity;

namespace UnityWrappers.GameMechanics.AI
{
    public class EnemyMovement : MonoBehaviour
    {
        [Header("Movement Settings")]
        [SerializeField] private float _walkSpeed = 2f;
        [SerializeField] private float _chaseSpeed = 3.5f;
        [SerializeField] private float _acceleration = 10f;
        [SerializeField] private float _deceleration = 15f;
        /// <summary>
        /// Half-width of the patrol band; with a center at x = 10 and the default 5, the bounds
        /// become 5 and 15.
        /// </summary>
        [SerializeField] private float _patrolDistance = 5f;
        
        [Header("Patrol Pause")]
        [SerializeField] private float _pauseDuration = 1.5f;
        /// <summary>
        /// Used only when _randomPause is set; x is the lower and y the upper end passed to
        /// Random.Range.
        /// </summary>
        [SerializeField] private Vector2 _randomPauseRange = new Vector2(0.5f, 2.5f);
        [SerializeField] private bool _randomPause = false;
        
        /// <summary>
        /// Optional center of the patrol band; without it, the enemy's own position in Awake is
        /// used. It is read once for the bounds, so moving it later shifts only the cyan gizmo
        /// marks.
        /// </summary>
        [SerializeField] private Transform _patrolAreaCenter;
        
        [Header("Debug")]
        [SerializeField] private bool _debugLog = true;
        
        private Movement _movement;
        private Rigidbody2D _rigidbody;
        private EntityStateController _stateController;
        
        private Vector2 _startPosition;
        private float _patrolLeftBound;
        private float _patrolRightBound;
        
        /// <summary>
        /// Set by StartPatrol and cleared by StopPatrol; Patrol does nothing while it is false.
        /// </summary>
        private bool _isPatrolling = false;
        
        /// <summary>
        /// Zeroes X velocity in FixedUpdate and marks the animator state idle.
        /// </summary>
        private bool _isPaused = false;
        private Coroutine _pauseCoroutine;
        /// <summary>
        /// Blocks Patrol and a second StartPauseAndFlip while a boundary pause is pending; in the
        /// shown code it is always set and cleared together with _isPaused.
        /// </summary>
        private bool _isWaitingForFlip = false;
        
        /// <summary>
        /// Either zero or a unit vector along X once set through SetMoveDirection.
        /// </summary>
        private Vector2 _currentDirection = Vector2.zero;
        /// <summary>
        /// Tracks which way the X scale currently points; it starts true, so the first leftward
        /// heading mirrors the sprite.
        /// </summary>
        private bool _facingRight = true;
        
        // Публичные свойства для аниматора
        public Vector2 MoveDirection => _currentDirection;
        /// <summary>
        /// Reports false during a pause even if the Movement model still has speed.
        /// </summary>
        public bool IsMoving => _movement != null && _movement.IsMoving && !_isPaused;
        public float CurrentSpeed => _movement?.CurrentVelocity.magnitude ?? 0f;
        public bool IsPaused => _isPaused;
        
        void Awake()
        {
            _rigidbody = GetComponent<Rigidbody2D>();
            _stateController = GetComponent<EntityStateController>();
            
            // Without a Rigidbody2D, Awake returns before creating Movement, and FixedUpdate then
            // does nothing.
            if (_rigidbody == null)
            {
                Debug.LogError($"[EnemyMovement] Нет компонента Rigidbody2D на {gameObject.name}!");
                return;
            }
            
            _movement = new Movement(
                speed: _walkSpeed,
                runSpeed: _chaseSpeed,
                acceleration: _acceleration,
                deceleration: _deceleration
            );
            
            _startPosition = _patrolAreaCenter != null ? 
                (Vector2)_patrolAreaCenter.position : 
                (Vector2)transform.position;
                
            _patrolLeftBound = _startPosition.x - _patrolDistance;
            _patrolRightBound = _startPosition.x + _patrolDistance;
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyMovement] Инициализирован. " +
                         $"Patrol bounds: X={_patrolLeftBound:F1} to {_patrolRightBound:F1}, " +
                         $"Pause: {_pauseDuration}s");
            }
        }
        
        void Start()
        {
            StartPatrol();
        }
        
        void FixedUpdate()
        {
            // The EntityStateController is optional here, as elsewhere.
            if (_movement == null || _rigidbody == null || (_stateController != null && !_stateController.IsAlive))
                return;
            
            // Only X comes from the Movement model; Y is copied from the body so gravity and falls
            // are kept.
            if (!_isPaused)
            {
                _movement.UpdateTargetVelocity(null);
                
                Vector2 movementVelocity = _movement.CurrentVelocity;
                
                movementVelocity.y = _rigidbody.velocity.y;
                
                _rigidbody.velocity = movementVelocity;
            }
            else
            {
                // During a pause X velocity is forced to zero on every step, whatever the Movement
                // model holds.
                _rigidbody.velocity = new Vector2(0f, _rigidbody.velocity.y);
            }
            
            UpdateMovementState();
        }
        
        void UpdateMovementState()
        {
            if (_stateController == null)
                return;
            
            // Speed and direction report zero whenever the model is idle or paused, so the
            // animator shows idle during boundary pauses.
            bool isMoving = _movement != null && _movement.IsMoving && !_isPaused;
            bool isRunning = _movement != null && _movement.IsRunning && !_isPaused;
            
            float moveSpeed = isMoving ? _movement.CurrentVelocity.magnitude : 0f;
            
            Vector2 moveDirection = isMoving ? _movement.CurrentVelocity.normalized : Vector2.zero;
            
            _stateController.UpdateMovementState(isMoving, isRunning, moveSpeed, moveDirection);
        }
        
        /// <summary>
        /// Cancels any pending pause, which also drops the flip it would have made, and keeps the
        /// previous heading unless it is zero.
        /// </summary>
        public void StartPatrol()
        {
            if (_debugLog)
            {
                Debug.Log($"[EnemyMovement] ▶ StartPatrol");
            }
            
            _isPatrolling = true;
            _isPaused = false;
            _isWaitingForFlip = false;
            
            if (_pauseCoroutine != null)
            {
                StopCoroutine(_pauseCoroutine);
                _pauseCoroutine = null;
            }
            
            if (_currentDirection == Vector2.zero)
            {
                SetMoveDirection(Vector2.right);
            }
            
            _movement.Move(_currentDirection, false);
        }
        
        public void StopPatrol()
        {
            if (_debugLog)
            {
                Debug.Log($"[EnemyMovement] ⏹ StopPatrol");
            }
            
            _isPatrolling = false;
            _isPaused = false;
            _isWaitingForFlip = false;
            
            if (_pauseCoroutine != null)
            {
                StopCoroutine(_pauseCoroutine);
                _pauseCoroutine = null;
            }
            
            StopMoving();
        }
        
        /// <summary>
        /// Called by EnemyAI on each chase tick; a pending boundary pause is cancelled first so it
        /// cannot hold the chase back.
        /// </summary>
        public void Chase(Transform target, float stopDistance)
        {
            if (_isPaused)
            {
                if (_debugLog)
                {
                    Debug.Log($"[EnemyMovement] Прерывание паузы для преследования");
                }
                
                _isPaused = false;
                _isWaitingForFlip = false;
                
                if (_pauseCoroutine != null)
                {
                    StopCoroutine(_pauseCoroutine);
                    _pauseCoroutine = null;
                }
            }
            
            if (target == null)
            {
                StopMoving();
                return;
            }
            
            // Distance is measured in 2D, so vertical separation counts toward stopDistance even
            // though movement is horizontal only.
            float distance = Vector2.Distance(transform.position, target.position);
            
            if (distance <= stopDistance)
            {
                if (_movement.IsMoving && _debugLog)
                {
                    Debug.Log($"[EnemyMovement] Достигнута дистанция атаки ({distance:F2} <= {stopDistance:F2}), останавливаюсь");
                }
                StopMoving();
                return;
            }
            
            Vector2 direction = (target.position - transform.position).normalized;
            // After Y is dropped, X is the horizontal share of the unit vector; for a target 1
            // unit right and 10 units above it is about 0.0995, below 0.1, so the enemy stops
            // instead of creeping under the target.
            direction.y = 0;
            
            if (Mathf.Abs(direction.x) > 0.1f)
            {
                // SetMoveDirection renormalizes, so any X beyond 0.1 in either direction becomes a
                // heading of exactly 1 or -1.
                SetMoveDirection(direction);
                _movement.Move(_currentDirection, true);
            
                // Logs only when a call happens to land on a frame number divisible by 60.
                if (_debugLog && Time.frameCount % 60 == 0)
                {
                    Debug.Log($"[EnemyMovement] Преследую {target.name}. Дистанция: {distance:F2}");
                }
            }
            else
            {
                StopMoving();
            }
        }
        
        /// <summary>
        /// Called by EnemyAI on each patrol tick.
        /// </summary>
        public void Patrol()
        {
            if (!_isPatrolling || _isPaused || _isWaitingForFlip)
                return;
            
            // A stop after a chase or an attack cleared the heading; resume to the right, as
            // StartPatrol does.
            if (_currentDirection == Vector2.zero)
                SetMoveDirection(Vector2.right);
            
            bool boundaryReached = false;
            
            // Bounds are checked only in the direction of travel; with bounds 5 and 15, x = 16
            // moving right pauses, while x = 16 moving left walks on back into the band.
            if (_currentDirection.x > 0 && transform.position.x >= _patrolRightBound)
            {
                if (_debugLog)
                {
                    Debug.Log($"[EnemyMovement] Достигнута правая граница");
                }
                boundaryReached = true;
            }
            else if (_currentDirection.x < 0 && transform.position.x <= _patrolLeftBound)
            {
                if (_debugLog)
                {
                    Debug.Log($"[EnemyMovement] Достигнута левая граница");
                }
                boundaryReached = true;
            }
            
            if (boundaryReached)
            {
                StartPauseAndFlip();
            }
            else
            {
                // Move is reissued on every tick, not only when the heading changes.
                _movement.Move(_currentDirection, false);
            }
        }
        
        void StartPauseAndFlip()
        {
            // Repeated boundary ticks during a running pause return here without restarting it.
            if (_isPaused || _isWaitingForFlip)
                return;
            
            _isPaused = true;
            _isWaitingForFlip = true;
            
            _movement.StopImmediately();
            
            float pauseTime = GetPauseDuration();
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyMovement] Пауза {pauseTime:F1} сек на границе");
            }
            
            if (_pauseCoroutine != null)
                StopCoroutine(_pauseCoroutine);
            
            _pauseCoroutine = StartCoroutine(PauseAndFlipCoroutine(pauseTime));
        }
        
        /// <summary>
        /// Flips the heading, clears both flags and starts walking the new way. Cancelling this
        /// coroutine early, as Chase, StartPatrol and StopImmediately do, skips the flip.
        /// </summary>
        System.Collections.IEnumerator PauseAndFlipCoroutine(float pauseTime)
        {
            yield return new WaitForSeconds(pauseTime);
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyMovement] Пауза закончена, разворот");
            }
            
            FlipDirection();
            
            _isPaused = false;
            _isWaitingForFlip = false;
            _pauseCoroutine = null;
            
            _movement.Move(_currentDirection, false);
        }
        
        float GetPauseDuration()
        {
            if (_randomPause)
            {
                // With the default range this gives a pause between 0.5 and 2.5 seconds.
                return Random.Range(_randomPauseRange.x, _randomPauseRange.y);
            }
            return _pauseDuration;
        }
        
        /// <summary>
        /// Zeroes the heading, which leaves facing unchanged, asks Movement to stop, and refreshes
        /// the animator at once instead of waiting for FixedUpdate.
        /// </summary>
        public void StopMoving()
        {
            if (_movement != null)
            {
                SetMoveDirection(Vector2.zero);
                _movement.Stop();
                UpdateMovementState();
            }
        }
        
        /// <summary>
        /// Called by EnemyAI when an attack begins; besides the immediate Movement stop, it clears
        /// any pause, so FixedUpdate writes Movement's velocity again.
        /// </summary>
        public void StopImmediately()
        {
            if (_debugLog)
            {
                Debug.Log($"[EnemyMovement] Мгновенная остановка");
            }
            
            if (_pauseCoroutine != null)
            {
                StopCoroutine(_pauseCoroutine);
                _pauseCoroutine = null;
            }
            
            _isPaused = false;
            _isWaitingForFlip = false;
            
            _movement?.StopImmediately();
            // Written directly rather than through SetMoveDirection; with a zero heading the
            // outcome is the same and facing is untouched.
            _currentDirection = Vector2.zero;
            
            UpdateMovementState();
        }
        
        void SetMoveDirection(Vector2 direction)
        {
            // Vertical input is discarded and the rest normalized, so a heading is always 0 or 1
            // in length and purely horizontal.
            direction.y = 0;
            if (direction.magnitude > 0)
            {
                _currentDirection = direction.normalized;
            }
            else
            {
                _currentDirection = Vector2.zero;
            }
            
            UpdateFacing();
        }
        
        void UpdateFacing()
        {
            if (_currentDirection.x != 0)
            {
                bool newFacingRight = _currentDirection.x > 0;
                if (newFacingRight != _facingRight)
                {
                    _facingRight = newFacingRight;
                    Vector3 scale = transform.localScale;
                    // Mirrors by the sign of the X scale while keeping its size, so a scale of 2
                    // becomes -2 when turning left.
                    scale.x = Mathf.Abs(scale.x) * (_facingRight ? 1 : -1);
                    transform.localScale = scale;
                }
            }
        }
        
        void FlipDirection()
        {
            // A zero heading stays zero, so a flip needs a heading set beforehand.
            SetMoveDirection(new Vector2(-_currentDirection.x, 0));
        }
        
        public void InterruptPause()
        {
            if (_isPaused && _debugLog)
            {
                Debug.Log($"[EnemyMovement] Принудительное прерывание паузы");
            }
            
            _isPaused = false;
            _isWaitingForFlip = false;
            
            if (_pauseCoroutine != null)
            {
                StopCoroutine(_pauseCoroutine);
                _pauseCoroutine = null;
            }
        }
        
        /// <summary>
        /// Cyan ticks follow the current center and _patrolDistance, while the blue line and yellow
        /// spheres use the bounds stored in Awake; in edit mode, before Awake has run, those bounds
        /// are zero.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            Vector2 center = _patrolAreaCenter != null ? 
                (Vector2)_patrolAreaCenter.position : 
                (Vector2)transform.position;
            
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(
                new Vector3(center.x - _patrolDistance, center.y - 0.5f),
                new Vector3(center.x - _patrolDistance, center.y + 0.5f)
            );
            Gizmos.DrawLine(
                new Vector3(center.x + _patrolDistance, center.y - 0.5f),
                new Vector3(center.x + _patrolDistance, center.y + 0.5f)
            );
            
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(
                new Vector3(_patrolLeftBound, center.y),
                new Vector3(_patrolRightBound, center.y)
            );
            
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(new Vector3(_patrolLeftBound, center.y), 0.3f);
            Gizmos.DrawWireSphere(new Vector3(_patrolRightBound, center.y), 0.3f);
        }
        
        void OnDrawGizmos()
        {
            if (!Application.isPlaying)
                return;
                
            // Cyan sphere marks a boundary pause in progress.
            if (_isPaused)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawWireSphere(transform.position, 0.8f);
            }
        }
    }
}
