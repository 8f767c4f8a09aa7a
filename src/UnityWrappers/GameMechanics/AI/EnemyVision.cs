/*
 * Chooses which target an enemy tracks by scanning, every frame, for the closest live, unhidden
 * target with a clear line of sight inside the vision circle. DetectTarget gathers candidates with
 * an overlap circle, filters them through CheckStealth and an obstacle raycast, then hands any
 * change to SetNewTarget, which also timestamps the loss of a target. _target, _isTargetStealthed
 * and _targetLostTime carry state between frames. Together they delay picking up a new target
 * after the previous one was lost into stealth. Other components read the choice through the
 * distance and range properties, while CanSeeTarget answers one-off visibility questions without
 * changing state.
 */
using UnityEngine;

namespace UnityWrappers.GameMechanics.AI
{
    public class EnemyVision : MonoBehaviour
    {
        [Header("Vision Settings")]
        [SerializeField] private float _visionRadius = 8f;
        [SerializeField] private float _attackRadius = 2f;
        [SerializeField] private float _attackDistance = 1.5f;
        [SerializeField] private LayerMask _targetLayers;
        [SerializeField] private LayerMask _obstacleLayers;
        
        [Header("Stealth Settings")]
        [SerializeField] private bool _respectStealth = true;
        /// <summary>
        /// Seconds that must pass after a target is lost into stealth before any target is picked
        /// up again.
        /// </summary>
        [SerializeField] private float _stealthDetectionDelay = 0.5f;
        
        [Header("Debug")]
        [SerializeField] private bool _showGizmos = true;
        [SerializeField] private bool _debugLog = true;
        
        private Transform _target;
        private Combatant _combatant;
        private float _lastLogTime;
        /// <summary>
        /// Set by SetNewTarget when the target is lost; the reference point for
        /// _stealthDetectionDelay.
        /// </summary>
        private float _targetLostTime;
        private bool _isTargetStealthed;
        private Core.Interfaces.ISteals _targetStealthComponent;
        
        public Transform Target => _target;
        public bool HasTarget => _target != null;
        public float DistanceToTarget 
        { 
            get 
            { 
                // With no target the distance is float.MaxValue, so both range properties read
                // false.
                if (_target == null) return float.MaxValue;
                return Vector2.Distance(transform.position, _target.position);
            } 
        }
        
        /// <summary>
        /// With the defaults, a target at 1.8 m is in attack range (2) but not within stop distance
        /// (1.5).
        /// </summary>
        public bool IsInAttackRange => HasTarget && DistanceToTarget <= _attackRadius;
        public bool IsInStopDistance => HasTarget && DistanceToTarget <= _attackDistance;
        public bool IsTargetStealthed => _isTargetStealthed;

        private void Awake()
        {
            _combatant = GetComponent<Combatant>();
        }

        private void Update()
        {
            DetectTarget();
        }

        private void DetectTarget()
        {
            Collider2D[] targets = Physics2D.OverlapCircleAll(transform.position, _visionRadius, _targetLayers);
            Transform newTarget = null;
            // Starting at the vision radius means only a candidate whose centre is strictly closer
            // than the radius can win. A collider that overlaps the edge of an 8 m circle but has
            // its centre at 8.3 m is skipped.
            float closestDistance = _visionRadius;
            bool newTargetStealthed = false;

            foreach (var targetCollider in targets)
            {
                if (targetCollider.gameObject == gameObject) continue;

                // Objects without a Combatant are treated as alive; only a Combatant with zero
                // health is excluded.
                var targetCombatant = targetCollider.GetComponent<Combatant>();
                if (targetCombatant != null && !targetCombatant.IsAlive) 
                {
                    if (_debugLog && _target == targetCollider.transform)
                    {
                        Debug.Log($"[EnemyVision] Цель {targetCollider.name} мертва, сбрасываю таргет");
                    }
                    continue;
                }

                // Checks the collider's object and then its direct parent for an ISteals
                // component.
                bool isStealthed = CheckStealth(targetCollider.gameObject);
                
                if (_respectStealth && isStealthed)
                {
                    // Logging is throttled to once per 2 s through _lastLogTime, which the
                    // obstacle log below also uses.
                    if (_debugLog && Time.time - _lastLogTime > 2f && targetCollider.transform == _target)
                    {
                        Debug.Log($"[EnemyVision] Цель {targetCollider.name} в укрытии, игнорирую");
                        _lastLogTime = Time.time;
                    }
                    continue;
                }

                Vector2 directionToTarget = (targetCollider.transform.position - transform.position).normalized;
                float distanceToTarget = Vector2.Distance(transform.position, targetCollider.transform.position);

                // Casts only against _obstacleLayers and stops at the target's centre, so nothing
                // beyond the target can block it.
                RaycastHit2D hit = Physics2D.Raycast(
                    transform.position, 
                    directionToTarget, 
                    distanceToTarget, 
                    _obstacleLayers
                );

                // A hit on the target's own object counts as a clear view, which matters when the
                // target is also on an obstacle layer.
                if (hit.collider == null || hit.collider.gameObject == targetCollider.gameObject)
                {
                    if (distanceToTarget < closestDistance)
                    {
                        closestDistance = distanceToTarget;
                        newTarget = targetCollider.transform;
                        // Hidden candidates are skipped above, so this stays false for any target
                        // chosen here.
                        newTargetStealthed = isStealthed;
                    }
                }
                else if (_debugLog && hit.collider != null && Time.time - _lastLogTime > 2f)
                {
                    Debug.Log($"[EnemyVision] Препятствие {hit.collider.name} блокирует обзор до {targetCollider.name}");
                    _lastLogTime = Time.time;
                }
            }

            // Only a change of target is acted on; keeping the same target across frames falls
            // through to the else branch.
            if (newTarget != _target)
            {
                // A target lost into stealth leaves _target empty with _isTargetStealthed set, so
                // whoever appears next is taken only once the stealth delay has passed.
                if (_target == null && _isTargetStealthed)
                {
                    // With a 0.5 s delay and a loss at t = 10.0, a target seen at t = 10.3 is
                    // ignored and one seen at t = 10.5 is taken. Until then the method returns
                    // early and _target stays empty.
                    if (Time.time - _targetLostTime >= _stealthDetectionDelay)
                    {
                        if (_debugLog)
                        {
                            Debug.Log($"[EnemyVision] Цель {newTarget.name} вышла из укрытия, обнаружена через {_stealthDetectionDelay} сек");
                        }
                        
                        SetNewTarget(newTarget, closestDistance, newTargetStealthed);
                    }
                    else if (_debugLog && Time.frameCount % 60 == 0)
                    {
                        // Logs about once every 60 frames while waiting.
                        Debug.Log($"[EnemyVision] Цель вышла из укрытия, но еще не обнаружена (ждем {_stealthDetectionDelay - (Time.time - _targetLostTime):F1} сек)");
                    }
                    return;
                }

                // On a loss, the old target's own stealth state is recorded, so losing it into
                // stealth arms the delay branch above. Losing it for any other reason lets the
                // next target be taken at once.
                SetNewTarget(newTarget, closestDistance, newTarget == null ? CheckStealth(_target.gameObject) : newTargetStealthed);
            }
            else if (_target != null && _isTargetStealthed && !newTargetStealthed)
            {
                _targetLostTime = Time.time;
                _isTargetStealthed = false;

                if (_debugLog)
                {
                    Debug.Log($"[EnemyVision] Цель {_target.name} вышла из укрытия, обнаружение через {_stealthDetectionDelay} сек");
                }
            }
        }

        /// <summary>
        /// Returns false whenever stealth is not respected; only the object and its direct parent
        /// are searched, not higher ancestors.
        /// </summary>
        private bool CheckStealth(GameObject target)
        {
            if (!_respectStealth) return false;

            var stealthComponent = target.GetComponent<Core.Interfaces.ISteals>();
            if (stealthComponent != null)
            {
                return stealthComponent.InSteals;
            }
            
            if (target.transform.parent != null)
            {
                stealthComponent = target.transform.parent.GetComponent<Core.Interfaces.ISteals>();
                if (stealthComponent != null)
                {
                    return stealthComponent.InSteals;
                }
            }

            return false;
        }

        private void SetNewTarget(Transform newTarget, float distance, bool isStealthed)
        {
            if (_debugLog)
            {
                if (newTarget != null)
                {
                    string stealthStatus = isStealthed ? " (в укрытии)" : "";
                    Debug.Log($"[EnemyVision] Новая цель обнаружена: {newTarget.name}{stealthStatus}, дистанция: {distance:F2}");
                }
                else
                    Debug.Log($"[EnemyVision] Цель потеряна");
            }

            _target = newTarget;
            _isTargetStealthed = isStealthed;

            // Only a loss is timestamped; acquiring a target leaves _targetLostTime unchanged.
            if (newTarget == null)
            {
                _targetLostTime = Time.time;
            }
        }

        /// <summary>
        /// Stateless check of one object: unlike DetectTarget it ignores the target layers and
        /// whether a Combatant is alive, and it never changes _target.
        /// </summary>
        public bool CanSeeTarget(GameObject target)
        {
            if (target == null) return false;

            if (_respectStealth && CheckStealth(target))
            {
                return false;
            }

            float distance = Vector2.Distance(transform.position, target.transform.position);
            // Distance is measured between centres, so a target exactly on the radius still
            // passes.
            if (distance > _visionRadius) return false;

            Vector2 direction = (target.transform.position - transform.position).normalized;
            RaycastHit2D hit = Physics2D.Raycast(
                transform.position, 
                direction, 
                distance, 
                _obstacleLayers
            );

            return hit.collider == null || hit.collider.gameObject == target;
        }

        /// <summary>
        /// The same value that IsInStopDistance compares against.
        /// </summary>
        public float GetAttackDistance()
        {
            return _attackDistance;
        }
        
        /// <summary>
        /// Produces text such as 'name - 3.2m', with ' (HIDDEN)' after the name while the target is
        /// flagged hidden.
        /// </summary>
        public string GetTargetInfo()
        {
            if (_target == null) return "No target";
            
            string stealthInfo = _isTargetStealthed ? " (HIDDEN)" : "";
            return $"{_target.name}{stealthInfo} - {DistanceToTarget:F1}m";
        }

        /// <summary>
        /// Draws the vision circle in yellow, or red while a target is held, then the attack radius
        /// in red and the stop distance in cyan. A line runs to the target, grey with a marker when
        /// the target is flagged hidden.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (!_showGizmos) return;
            
            Gizmos.color = HasTarget ? Color.red : Color.yellow;
            Gizmos.DrawWireSphere(transform.position, _visionRadius);
            
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, _attackRadius);
            
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, _attackDistance);
            
            if (HasTarget)
            {
                Gizmos.color = _isTargetStealthed ? Color.gray : Color.green;
                Gizmos.DrawLine(transform.position, _target.position);
                
                if (_isTargetStealthed)
                {
                    Gizmos.color = Color.gray;
                    Gizmos.DrawWireSphere(_target.position, 0.5f);
                }
            }
        }
        
        /// <summary>
        /// In play mode, even when the object is not selected, draws a translucent orange line to a
        /// target flagged hidden.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!Application.isPlaying || !_showGizmos) return;
            
            if (_target != null && _isTargetStealthed)
            {
                Gizmos.color = new Color(1f, 0.5f, 0f, 0.3f);
                Gizmos.DrawLine(transform.position, _target.position);
            }
        }
    }
}
