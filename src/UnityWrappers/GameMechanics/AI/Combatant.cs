/*
 * Gives an object both sides of melee combat: it attacks by hitting every damageable collider in a
 * small circle, and it takes damage, knockback and death itself. Attack checks CanAttack, then
 * starts AttackCoroutine. That coroutine deals the circle hit 30% of the way through
 * _attackDuration and reports each phase to an optional EntityStateController. Incoming hits
 * arrive through TakeDamage(IAttacked), which filters dash and aim before forwarding to
 * TakeDamage(float, GameObject). That overload lowers health, cancels any running attack through
 * InterruptAttack, and calls Die at zero. _isAttacking, _currentAttackCoroutine and
 * _lastAttackTime are shared by the attack, interrupt and death paths.
 */
using UnityEngine;
using Core.Interfaces;
using UnityWrapper.Entity;
using System;
using System.Collections;

namespace UnityWrappers.GameMechanics.AI
{
    public class Combatant : MonoBehaviour, IAttacked, IDamageable
    {
        [Header("Health Settings")]
        [SerializeField] protected float _maxHealth = 100f;
        /// <summary>
        /// Serialized for inspection only; Awake overwrites it with _maxHealth.
        /// </summary>
        [SerializeField] protected float _currentHealth;
        
        [Header("Attack Settings")]
        [SerializeField] protected float _damage = 15f;
        [SerializeField] protected float _attackRadius = 0.1f;
        /// <summary>
        /// Total attack length in seconds: with 0.3 the hit lands after 0.09 s and the attack ends
        /// 0.21 s after that.
        /// </summary>
        [SerializeField] protected float _attackDuration = 0.3f;
        [SerializeField] protected float _attackCooldown = 0.8f;
        [SerializeField] protected float _knockbackForce = 8f;
        [SerializeField] protected LayerMask _targetLayers;
        
        [Header("Visual Feedback")]
        [SerializeField] protected GameObject _hitEffectPrefab;
        
        [Header("Debug")]
        [SerializeField] protected bool _debugLog = true;
        
        protected Rigidbody2D _rigidbody;
        protected EntityStateController _stateController;
        protected bool _isAttacking;
        protected bool _isHiting;
        protected Coroutine _currentAttackCoroutine;
        /// <summary>
        /// Starts at negative infinity so the cooldown test in CanAttack passes for the very first
        /// attack.
        /// </summary>
        protected float _lastAttackTime = float.NegativeInfinity;
        /// <summary>
        /// Direction of the latest attack, normalized in Attack(Vector2); it stays Vector2.right
        /// until an attack begins.
        /// </summary>
        protected Vector2 _currentAttackDirection = Vector2.right;
        
        /// <summary>
        /// Raised with the health before and after each hit that is applied.
        /// </summary>
        public event Action<float, float> OnHealthChanged;
        public event Action<Combatant> OnDeath;
        public event Action OnAttackStarted;
        public event Action OnAttackEnded;
        
        public float DamagePoints => _damage;
        public GameObject Owner => gameObject;
        
        public float CurrentHealth => _currentHealth;
        public float MaxHealth => _maxHealth;
        public bool IsAlive => _currentHealth > 0;
        public bool IsAttacking => _isAttacking;
        public Vector2 CurrentAttackDirection => _currentAttackDirection;

        /// <summary>
        /// Seconds the hurt state lasts: passed to UpdateDamagebleState and used as the delay
        /// before _isHiting is cleared.
        /// </summary>
        [SerializeField] private float _heartDuration;
        public float HeartingDuration => _heartDuration;

        protected virtual void Awake()
        {
            // Both components are optional; every use below checks them for null, and without a
            // Rigidbody2D knockback does nothing.
            _rigidbody = GetComponent<Rigidbody2D>();
            _stateController = GetComponent<EntityStateController>();
            _currentHealth = _maxHealth;
            
            if (_debugLog)
            {
                Debug.Log($"[Combatant] {gameObject.name} инициализирован. Здоровье: {_currentHealth}/{_maxHealth}");
            }
        }

        public virtual void Attack()
        {
            // Faces the current movement direction, or right when standing still or when there is
            // no state controller.
            Attack(GetDefaultAttackDirection());
        }

        public virtual void Attack(Vector2 direction)
        {
            if (!CanAttack())
            {
                if (_debugLog)
                {
                    Debug.Log($"[Combatant] {gameObject.name} не может атаковать");
                }
                return;
            }
            
            // Normalizing makes the length of the caller's vector irrelevant; a zero vector stays
            // zero.
            _currentAttackDirection = direction.normalized;
            _currentAttackCoroutine = StartCoroutine(AttackCoroutine());
            
            if (_debugLog)
            {
                Debug.Log($"[Combatant] {gameObject.name} начинает атаку в направлении {_currentAttackDirection}");
            }
        }

        protected virtual Vector2 GetDefaultAttackDirection()
        {
            if (_stateController != null)
            {
                // Movement shorter than 0.1 counts as standing still; the vector returned may be
                // unnormalized, which Attack(Vector2) corrects.
                if (_stateController.MoveDirection.magnitude > 0.1f)
                {
                    return _stateController.MoveDirection;
                }
                
            }
            
            return Vector2.right;
        }

        public virtual bool CanAttack()
        {
            // While the state controller reports the hurt state, attacking is refused before the
            // other checks run.
            if (_stateController != null && _stateController.IsDamageble)
            {
                if (_debugLog)
                {
                    Debug.Log($"[Combatant] {gameObject.name} не может атаковать (получает урон)");
                }
                return false;
            }
            
            // All three must hold: no attack running, cooldown elapsed since the last start, and
            // health above zero. With a 0.8 s cooldown and a start at t = 2.0, the next attack is
            // allowed from t = 2.8.
            return !_isAttacking && 
                   Time.time >= _lastAttackTime + _attackCooldown &&
                   IsAlive;
        }

        protected virtual IEnumerator AttackCoroutine()
        {
            _isAttacking = true;
            // The cooldown is measured from the start of an attack, not its end, so a 0.3 s attack
            // uses up 0.3 s of a 0.8 s cooldown.
            _lastAttackTime = Time.time;
            Debug.Log($"StartAttack");
            OnAttackStarted?.Invoke();
            
            if (_stateController != null)
            {
                _stateController.UpdateAttackState(true, 1, 0f);
            }
            
            // Wind-up phase: 30% of _attackDuration passes before the hit, and InterruptAttack can
            // cancel it here so that no damage is dealt.
            yield return new WaitForSeconds(_attackDuration * 0.3f);

            if (_stateController != null)
            {
                _stateController.UpdateAttackState(true, 1, 0.5f);
            }
            Debug.Log($"DMG Time");
            // The single damage moment of the attack; the circle is checked once, not across the
            // whole duration.
            DealAreaDamage();
            
            // Recovery phase for the remaining 70%; the flags reset only after it, unless
            // InterruptAttack or Die stops the coroutine first.
            yield return new WaitForSeconds(_attackDuration * 0.7f);
            
            _isAttacking = false;
            _currentAttackCoroutine = null;
            OnAttackEnded?.Invoke();
            
            if (_stateController != null)
            {
                _stateController.UpdateAttackState(false, 0, 1f);
            }
        }

        public virtual void DealAreaDamage()
        {
            // Uses the current position and _attackRadius on _targetLayers, the same circle that
            // OnDrawGizmosSelected draws.
            Collider2D[] hitTargets = Physics2D.OverlapCircleAll(
                transform.position, 
                _attackRadius, 
                _targetLayers
            );

            foreach (var targetCollider in hitTargets)
            {
                // Skips this object's own collider when it sits on a target layer.
                if (targetCollider.gameObject == gameObject) continue;

                IDamageable target = targetCollider.GetComponent<IDamageable>();
                if (target != null)
                {
                    if (_debugLog)
                    {
                        Debug.Log($"[Combatant] {gameObject.name} пытается нанести урон {targetCollider.name}");
                    }
                    
                    // Passes this Combatant as the attacker, so the target reads DamagePoints and
                    // Owner from it.
                    target.TakeDamage(this);

                    // Pushes from the attacker's centre to the target's centre; if the centres
                    // coincide, the direction is zero and no force results. A target with several
                    // colliders in the circle is hit and pushed once per collider.
                    Vector2 knockbackDirection = (targetCollider.transform.position - transform.position).normalized;
                    target.ApplyKnockback(knockbackDirection, _knockbackForce);
                }
            }
        }

        /// <summary>
        /// Zero or negative damage is ignored silently; the log explains only the dead case.
        /// </summary>
        public virtual void TakeDamage(float damage, GameObject source = null)
        {
            if (!IsAlive || damage <= 0)
            {
                if (_debugLog && !IsAlive)
                {
                    Debug.Log($"[Combatant] {gameObject.name} уже мертв, урон не наносится");
                }
                return;
            }

            // A dash makes the object immune to this hit entirely, with no change to health and no
            // events.
            if (_stateController != null && _stateController.IsDashing)
            {
                if (_debugLog)
                {
                    string sourceName = source != null ? source.name : "unknown";
                    Debug.Log($"[Combatant] {gameObject.name} УКЛОНИЛСЯ от урона {damage} от {sourceName} (даш)");
                }
                return;
            }
            _isHiting = true;
            float previousHealth = _currentHealth;
            // Health is clamped at zero: 10 health taking 15 damage ends at 0, not -5, and Die is
            // called below.
            _currentHealth = Mathf.Max(0, _currentHealth - damage);

            string logMessage = $"[Combatant] {gameObject.name} получает урон {damage} от {(source != null ? source.name : "unknown")}. ";
            logMessage += $"Здоровье: {previousHealth:F0} -> {_currentHealth:F0}";
            
            if (_debugLog) Debug.Log(logMessage);

            // Getting hit cancels a wind-up, so an attacker struck before its hit moment deals no
            // damage.
            InterruptAttack();
            
            if (_stateController != null)
            {
                // Points away from the source, or is zero when there is no source. The force is
                // this object's own _knockbackForce, not the attacker's.
                Vector2 knockbackDirection = source != null ? 
                    (Vector2)(transform.position - source.transform.position).normalized : 
                    Vector2.zero;
                
                _stateController.UpdateDamagebleState(true, knockbackDirection, _knockbackForce, _heartDuration);
                
                if (_debugLog)
                {
                    Debug.Log($"[Combatant] {gameObject.name} вошел в состояние получения урона (IsDamageble = true)");
                }
            }

            OnHealthChanged?.Invoke(previousHealth, _currentHealth);
            SpawnHitEffect();

            // Die runs after OnHealthChanged, so listeners see the final health before OnDeath
            // fires.
            if (!IsAlive)
            {
                Die();
            }
            // Each hit schedules its own call by name, so with overlapping hits the earliest
            // scheduled call clears _isHiting first.
            Invoke("StopTakingDamage",_heartDuration);
        }
        private void StopTakingDamage()
        {
            _isHiting = false;
        }

        /// <summary>
        /// Entry point used by DealAreaDamage; a null attacker is ignored.
        /// </summary>
        public virtual void TakeDamage(IAttacked attacker)
        {
            if (!IsAlive || attacker == null)
            {
                if (_debugLog && !IsAlive)
                {
                    Debug.Log($"[Combatant] {gameObject.name} уже мертв, урон от атакера не наносится");
                }
                return;
            }

            if (_stateController != null && _stateController.IsDashing)
            {
                if (_debugLog)
                {
                    Debug.Log($"[Combatant] {gameObject.name} УКЛОНИЛСЯ от атаки {(attacker.Owner != null ? attacker.Owner.name : "unknown")} (даш)");
                }
                return;
            }
            
            // Aiming blocks only hits that arrive through this overload; calling TakeDamage(float,
            // GameObject) directly does not check it.
            if (_stateController != null && _stateController.IsAiming)
            {
                if (_debugLog)
                {
                    Debug.Log($"[Combatant] {gameObject.name} УКЛОНИЛСЯ от атаки {(attacker.Owner != null ? attacker.Owner.name : "unknown")} (прицеливание)");
                }
                return;
            }
            
            TakeDamage(attacker.DamagePoints, attacker.Owner);
        }

        public virtual void ApplyKnockback(Vector2 direction, float force)
        {
            // Needs a Rigidbody2D and a positive force; a dashing object is not pushed.
            if (_rigidbody == null || force <= 0) return;
            if (_stateController != null && _stateController.IsDashing)
            {
                if (_debugLog)
                {
                    Debug.Log($"[Combatant] {gameObject.name} уклонился от отбрасывания (даш)");
                }
                return;
            }
            
            // An impulse is a one-off change of momentum, so a unit direction with force 8 changes
            // velocity by 8 divided by the body's mass.
            _rigidbody.AddForce(direction * force, ForceMode2D.Impulse);
            
            if (_debugLog)
            {
                Debug.Log($"[Combatant] {gameObject.name} отброшен с силой {force} в направлении {direction}");
            }
        }

        protected virtual void InterruptAttack()
        {
            // Acts only while an attack coroutine is running, so calling it when idle neither logs
            // nor raises OnAttackEnded.
            if (_isAttacking && _currentAttackCoroutine != null)
            {
                if (_debugLog)
                {
                    Debug.Log($"[Combatant] {gameObject.name} - АТАКА ПРЕРВАНА из-за получения урона");
                }
                
                StopCoroutine(_currentAttackCoroutine);
                _currentAttackCoroutine = null;
                _isAttacking = false;
                
                if (_stateController != null)
                {
                    _stateController.UpdateAttackState(false, 0, 1f);
                }
                
                OnAttackEnded?.Invoke();
            }
        }

        protected virtual void SpawnHitEffect()
        {
            if (_hitEffectPrefab != null)
            {
                Instantiate(_hitEffectPrefab, transform.position, Quaternion.identity);
            }
        }

        public virtual void Die()
        {
            if (_debugLog)
            {
                Debug.Log($"[Combatant] {gameObject.name} УМИРАЕТ");
            }
            
            // Stops a pending attack so its hit moment cannot fire after death.
            if (_currentAttackCoroutine != null)
            {
                StopCoroutine(_currentAttackCoroutine);
                _currentAttackCoroutine = null;
            }
            
            if (_stateController != null)
            {
                // States are reset before the death state is entered, and OnDeath listeners run
                // between the two.
                _stateController.ResetAllStates();
            }
            
            gameObject.layer = 8;

            OnDeath?.Invoke(this);
            if (_stateController != null)
            {
                _stateController.Dead();
            }
        }

        /// <summary>
        /// Editor view of the DealAreaDamage circle, shown while the object is selected.
        /// </summary>
        protected virtual void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, _attackRadius);
        }
    }
}
