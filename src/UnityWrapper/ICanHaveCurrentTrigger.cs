using Core.Interfaces;

namespace UnityWrapper
{
    /// <summary>
    /// Обязывает объект хранить текущий триггер, чтобы понимать, можно ли взаимодействовать с обьектом.
    /// </summary>
    public interface ICanHaveCurrentTrigger
    {
        void SetCurrentTrigger(ITrigger trigger);
        void ClearCurrentTrigger(ITrigger trigger);
    }
}
