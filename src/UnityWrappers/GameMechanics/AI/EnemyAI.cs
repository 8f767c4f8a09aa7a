/*
 * Drives an enemy through a polled state machine: a coroutine re-evaluates the current state every
 * _updateInterval seconds while the sibling Combatant is alive. The enemy patrols until
 * EnemyVision reports a target, then chases it through EnemyMovement, and starts an attack once it
 * is within the vision's attack distance. Attacks run in their own coroutine that walks windup,
 * strike and recovery phases, reporting each to the optional EntityStateController. At the end of
 * an attack the coroutine either chains another one or hands control back to Chase. _attackRoutine
 * links the two loops: while it is non-null an attack owns the enemy, and the polling loop cancels
 * it only when the target is lost.
 */
using Core.Implementations;
using System.Collections;
using UnityEngine;
using UnityWrapper.Entity;

namespace UnityWrappers.GameMechanics.AI
{
    public class EnemyAI : MonoBehaviour
    {
        [Header("States")]
        [SerializeField] private AIState _currentState = AIState.Patrol;
        
        [Header("AI Settings")]
        [SerializeField] private float _attackDelay = 0.5f;
        [SerializeField] private float _attackWindupDuration = 0.3f;
        [SerializeField] private float _attackRecoveryDuration = 0.5f;
        /// <summary>
        /// Seconds between state evaluations; at 0.1 the AI reacts about ten times a second, so
        /// range entry or target loss is noticed up to one interval late.
        /// </summary>
        [SerializeField] private float _updateInterval = 0.1f;
        
        [Header("Debug")]
        [SerializeField] private bool _debugLog = true;
        
        /// <summary>
        /// Vision and movement are used without null checks below, so they must sit on the same
        /// GameObject; only _combatant and _stateController are checked before use.
        /// </summary>
        private EnemyVision _vision;
        private EnemyMovement _movement;
        private Combatant _combatant;
        
        // Для интеграции с аниматором
        private EntityStateController _stateController;
        
        /// <summary>
        /// Non-null exactly while AttackSequence runs; it is cleared by the sequence itself before
        /// chaining or by InterruptAttack, and IsAttacking and the gizmo read it.
        /// </summary>
        private Coroutine _attackRoutine;
        private Coroutine _aiUpdateRoutine;
        /// <summary>
        /// Running count of attacks started, used only to number log lines.
        /// </summary>
        private int _attackCount;
        
        private enum AIState
        {
            Patrol,
            Chase,
            AttackWindup,
            Attack,
            AttackRecovery
        }
        
        void Awake()
        {
            _vision = GetComponent<EnemyVision>();
            _movement = GetComponent<EnemyMovement>();
            _combatant = GetComponent<Combatant>();
            _stateController = GetComponent<EntityStateController>();
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] Инициализация AI на {gameObject.name}");
            }
        }
        
        void Start()
        {
            // Patrolling is enabled before the polling loop starts, so the first Patrol tick is
            // not skipped.
            if (_movement != null)
            {
                _movement.StartPatrol();
            }
            
            _aiUpdateRoutine = StartCoroutine(AIUpdateCoroutine());
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] AI запущен, начальное состояние: {_currentState}");
            }
        }
        
        void OnDestroy()
        {
            if (_aiUpdateRoutine != null)
                StopCoroutine(_aiUpdateRoutine);
            
            if (_attackRoutine != null)
                StopCoroutine(_attackRoutine);
        }
        
        System.Collections.IEnumerator AIUpdateCoroutine()
        {
            // The loop ends for good once the combatant dies or is missing; nothing here restarts
            // it, so the state field keeps whatever value it had.
            while (_combatant != null && _combatant.IsAlive)
            {
                UpdateAI();
                yield return new WaitForSeconds(_updateInterval);
            }
            
            if (_debugLog)
            {
                Debug.Log("[EnemyAI] AI остановлен (враг мертв)");
            }
        }
        
        void UpdateAI()
        {
            // The three attack states share one handler because the attack coroutine, not this
            // loop, moves between them.
            switch (_currentState)
            {
                case AIState.Patrol:
                    UpdatePatrolState();
                    break;
                    
                case AIState.Chase:
                    UpdateChaseState();
                    break;
                    
                case AIState.AttackWindup:
                case AIState.Attack:
                case AIState.AttackRecovery:
                    UpdateAttackState();
                    break;
            }
        }
        
        void UpdatePatrolState()
        {
            if (_vision.HasTarget)
            {
                if (_debugLog)
                {
                    Debug.Log($"[EnemyAI] Обнаружена цель {_vision.Target.name}, перехожу в режим преследования");
                }
                SwitchToState(AIState.Chase);
                return;
            }
            
            _movement.Patrol();
        }
        
        void UpdateChaseState()
        {
            // StopMoving also zeroes the heading left over from the chase.
            if (!_vision.HasTarget)
            {
                if (_debugLog)
                {
                    Debug.Log($"[EnemyAI] Цель потеряна, возвращаюсь к патрулированию");
                }
                SwitchToState(AIState.Patrol);
                _movement.StopMoving();
                return;
            }
            
            float distanceToTarget = _vision.DistanceToTarget;
            
            // ВАЖНО: Проверяем ПЕРЕД движением - может быть пора атаковать
            if (distanceToTarget <= _vision.GetAttackDistance())
            {
                // Враг в зоне атаки!
                if (_attackRoutine == null)
                {
                    if (_debugLog)
                    {
                        Debug.Log($"[EnemyAI] Дистанция до цели {distanceToTarget:F2} <= {_vision.GetAttackDistance():F2}, начинаю атаку");
                    }
                    StartAttackSequence();
                }
                // Если атака уже идет, движение уже остановлено
            }
            else
            {
                // Враг слишком далеко, приближаемся
                _movement.Chase(_vision.Target, _vision.GetAttackDistance());
            }
        }
        
        /// <summary>
        /// Per-tick handler for the attack states, distinct from the three-argument overload below
        /// that only forwards phase data. While a target is visible it does nothing and leaves the
        /// phases to AttackSequence.
        /// </summary>
        void UpdateAttackState()
        {
            if (_vision.HasTarget)
            {
                // ВАЖНО: Во время атаки НИКОГДА не двигаемся
                // НЕ прерываем атаку из-за расстояния - атака должна доиграть
            }
            else
            {
                if (_debugLog)
                {
                    Debug.Log($"[EnemyAI] Цель потеряна во время атаки, прерываю");
                }
                // The coroutine is stopped before switching, so it cannot later overwrite Patrol
                // with its own phase switches.
                InterruptAttack();
                SwitchToState(AIState.Patrol);
            }
        }
        
        void StartAttackSequence()
        {
            // Prevents a second concurrent sequence; the chain at the end of AttackSequence clears
            // the field first, so this check lets the next attack through.
            if (_attackRoutine != null)
                return;
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] БЛОКИРОВКА ДВИЖЕНИЯ - начало атаки");
            }
            
            // ВАЖНО: Сразу останавливаем движение при начале атаки
            _movement.StopImmediately();
            
            _attackRoutine = StartCoroutine(AttackSequence());
        }
        
        /// <summary>
        /// Корутина атаки - управляет фазами атаки
        /// </summary>
        System.Collections.IEnumerator AttackSequence()
        {
            _attackCount++;
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] ⚔ НАЧАЛО АТАКИ #{_attackCount}");
            }
            
            // 1. Фаза замаха - движение остановлено
            SwitchToState(AIState.AttackWindup);
            // Windup reports combo step 1 with progress 0, the strike reports 0.5 and recovery
            // reports 1 with isAttacking false, so the animator sees progress rise through the
            // attack.
            UpdateAttackState(isAttacking: true, comboStep: 1, progress: 0f);
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] Фаза замаха ({_attackWindupDuration} сек)");
            }
            
            // If the polling loop sees the target vanish during this wait, it stops the coroutine
            // here and the code below never runs.
            yield return new WaitForSeconds(_attackWindupDuration);
            
            // 2. Проверяем, есть ли еще живая цель
            bool isTargetAlive = false;
            Combatant targetCombatant = null;
            // Stays float.MaxValue when no target is visible; only the log line below reads it.
            float finalDistance = float.MaxValue;
            
            if (_vision.HasTarget)
            {
                targetCombatant = _vision.Target.GetComponent<Combatant>();
                finalDistance = _vision.DistanceToTarget;
                // Only life is checked, not distance; a target that stepped out of range during
                // windup is still struck.
                isTargetAlive = targetCombatant != null && targetCombatant.IsAlive;
            }
            
            // A missing or dead target skips the strike and its delay and goes straight to
            // recovery.
            if (isTargetAlive)
            {
                // 3. Фаза активной атаки - движение все еще остановлено
                SwitchToState(AIState.Attack);
                UpdateAttackState(isAttacking: true, comboStep: 1, progress: 0.5f);
                
                if (_debugLog)
                {
                    Debug.Log($"[EnemyAI] 💥 АТАКА! Дистанция до цели: {finalDistance:F2}");
                }
                
                // Получаем направление атаки
                Vector2 attackDirection = GetAttackDirection();
                
                // Выполняем атаку
                _combatant.Attack(attackDirection);
                
                yield return new WaitForSeconds(_attackDelay);
                
                if (targetCombatant != null && _debugLog)
                {
                    Debug.Log($"[EnemyAI] Урон нанесен цели {targetCombatant.name}. " +
                              $"Здоровье цели: {targetCombatant.CurrentHealth}/{targetCombatant.MaxHealth}");
                }
            }
            
            // 4. Фаза восстановления - движение ВСЕ ЕЩЕ остановлено
            SwitchToState(AIState.AttackRecovery);
            UpdateAttackState(isAttacking: false, comboStep: 0, progress: 1f);
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] Фаза восстановления ({_attackRecoveryDuration} сек)");
            }
            
            yield return new WaitForSeconds(_attackRecoveryDuration);
            
            // 5. Завершаем атаку
            _attackRoutine = null;
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] ⚔ АТАКА #{_attackCount} ЗАВЕРШЕНА - ДВИЖЕНИЕ РАЗБЛОКИРОВАНО");
            }
            
            // Если цель все еще в зоне атаки, начинаем новую атаку,
            // иначе переходим в преследование
            if (_combatant.IsAlive && _vision.HasTarget && _vision.DistanceToTarget <= _vision.GetAttackDistance())
            {
                if (_debugLog)
                {
                    Debug.Log($"[EnemyAI] Цель все еще в зоне атаки, начинаю новую атаку");
                }
                StartAttackSequence();
            }
            else
            {
                // Chase re-evaluates on the next tick: out of range it moves, with no target it
                // falls back to Patrol, and in range it starts a new sequence.
                SwitchToState(AIState.Chase);
            }
        }
        
        /// <summary>
        /// Stops the coroutine wherever it is waiting and reports not attacking to the animator. It
        /// does not restart movement, which resumes through the next Patrol or Chase tick.
        /// </summary>
        void InterruptAttack()
        {
            if (_attackRoutine != null)
            {
                StopCoroutine(_attackRoutine);
                _attackRoutine = null;
            }
            
            UpdateAttackState(isAttacking: false, comboStep: 0, progress: 0f);
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] Атака прервана");
            }
        }
        
        /// <summary>
        /// Without an EntityStateController the attack still runs, only without animator updates.
        /// </summary>
        void UpdateAttackState(bool isAttacking, int comboStep, float progress)
        {
            if (_stateController != null)
            {
                _stateController.UpdateAttackState(isAttacking, comboStep, progress);
            }
        }
        
        /// <summary>
        /// Points from this enemy toward the target; with no target it falls back to Vector2.right.
        /// </summary>
        Vector2 GetAttackDirection()
        {
            if (_vision.HasTarget)
            {
                return (_vision.Target.position - transform.position).normalized;
            }
            return Vector2.right;
        }
        
        /// <summary>
        /// Requests for the current state are ignored, so the log shows only real transitions.
        /// </summary>
        void SwitchToState(AIState newState)
        {
            if (_currentState == newState)
                return;
            
            if (_debugLog)
            {
                Debug.Log($"[EnemyAI] Смена состояния: {_currentState} → {newState}");
            }
            
            _currentState = newState;
        }
        
        public bool IsAttacking()
        {
            return _attackRoutine != null;
        }
        
        void OnDrawGizmos()
        {
            if (!Application.isPlaying)
                return;
                
            // Inner sphere colour shows the state; an outer red sphere is added while an attack
            // coroutine is running.
            Color gizmoColor = Color.white;
            switch (_currentState)
            {
                case AIState.Patrol:
                    gizmoColor = Color.green;
                    break;
                case AIState.Chase:
                    gizmoColor = Color.yellow;
                    break;
                case AIState.AttackWindup:
                    gizmoColor = Color.red;
                    break;
                case AIState.Attack:
                    gizmoColor = Color.magenta;
                    break;
                case AIState.AttackRecovery:
                    gizmoColor = Color.gray;
                    break;
            }
            
            Gizmos.color = gizmoColor;
            Gizmos.DrawWireSphere(transform.position, 0.5f);
            
            // Индикатор атаки
            if (_attackRoutine != null)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(transform.position, 0.8f);
            }
        }
    }
}
