/*
 * Shared base for interactable 2D trigger zones. Unity's 2D trigger callbacks look for an
 * IInteractor on the collider that enters or leaves, record it as the current interactor, register
 * or unregister this trigger as that interactor's current trigger, and raise the range events.
 * Subclasses override Interact for their effect and call OnInteracted to raise the interaction
 * event, and availability starts from _startAvailable in Awake.
 */
using Core.Interfaces;
using UnityEngine;
using UnityWrapper;
using UnityWrapper.Player;

namespace UnityWrappers.LevelDesign
{
    public abstract class TriggerWrapperBase : MonoBehaviour, ITrigger
    {
        /// <summary>
        /// Sets the interactor's state when interacting with the trigger
        /// </summary>
        [SerializeField]
        protected AllEntityStates _stateSetToInteractor;

        [Header("Basic Trigger Settings")]
        [SerializeField] protected bool _startAvailable = true;
        /// <summary>
        /// Reported through GetInteractionRange; the trigger callbacks here do not read it.
        /// </summary>
        [SerializeField] protected float _interactionRange = 2f;

        protected bool _isAvailable;
        /// <summary>
        /// Only one interactor is remembered; a second one that enters replaces the first.
        /// </summary>
        protected IInteractor _currentInteractor;

        // ITrigger implementation
        public virtual bool IsAvailable => _isAvailable;

        // События
        public event System.Action<TriggerWrapperBase, IInteractor> OnInteractorEnteredRange;
        public event System.Action<TriggerWrapperBase, IInteractor> OnInteractorExitedRange;
        public event System.Action<TriggerWrapperBase, IInteractor> OnInteractionPerformed;

        /// <summary>
        /// Subclasses that override Awake must call base, or availability stays false.
        /// </summary>
        protected virtual void Awake()
        {
            _isAvailable = _startAvailable;
        }

        /// <summary>
        /// The default does nothing, so a subclass that does not override it ignores interactions.
        /// </summary>
        public virtual void Interact(IInteractor interactor)
        {
            // Базовая реализация пустая - потомки переопределяют
        }

        public virtual void SetAvailable(bool available)
        {
            _isAvailable = available;
        }

        public virtual float GetInteractionRange()
        {
            return _interactionRange;
        }

        // Методы для вызова взаимодействий из потомков
        protected virtual void OnInteractorEnter(IInteractor interactor)
        {
            _currentInteractor = interactor;
            OnInteractorEnteredRange?.Invoke(this, interactor);

            // Устанавливаем триггер как текущий для интерактора
            if (interactor is ICanHaveCurrentTrigger triggerOwner)
            {
                triggerOwner.SetCurrentTrigger(this);
            }
        }

        protected virtual void OnInteractorExit(IInteractor interactor)
        {
            OnInteractorExitedRange?.Invoke(this, interactor);

            // Убираем ссылку на триггер
            if (interactor is ICanHaveCurrentTrigger triggerOwner)
            {
                // Clears the owner's trigger only while it is this one, so a trigger entered later
                // stays current.
                triggerOwner.ClearCurrentTrigger(this);
            }
            

            // Forgets the remembered interactor only if it is the one leaving, so an earlier
            // interactor that exits does not erase a newer one.
            if (_currentInteractor == interactor)
            {
                _currentInteractor = null;
            }
        }

        protected virtual void OnInteracted(IInteractor interactor)
        {
            OnInteractionPerformed?.Invoke(this, interactor);
        }

        // Общая логика триггера
        private void OnTriggerEnter2D(Collider2D other)
        {
            // GetComponent searches only the collider's own GameObject, so the IInteractor has to
            // sit next to the collider rather than on a parent.
            var interactor = other.GetComponent<IInteractor>();
            if (interactor != null)
            {
                OnInteractorEnter(interactor);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            var interactor = other.GetComponent<IInteractor>();
            if (interactor != null)
            {
                OnInteractorExit(interactor);
            }
        }
    }

}
