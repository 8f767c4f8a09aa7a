namespace Core.Interfaces
{
    /// <summary>
    /// Контракт обьекта который может взаимодействовать с другими образцами через IInteractor.(Двери, сундуки с предметами.)
    /// </summary>
    public interface ITrigger
    {
        bool IsAvailable { get; }
        void Interact(IInteractor interactor);
    }
}
