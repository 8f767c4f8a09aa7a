using Core.Models;
using UnityWrapper.Player;
using static UnityEngine.Scripting.GarbageCollector;

namespace Core.Interfaces
{
    /// <summary>
    /// Контракт объекта, который может взаимодействовать с триггерами и содержит в себе инвентарь. (Скорее всего это будет только игрок)
    /// </summary>
    public interface IInteractor
    {
        bool CanInteract { get; }
        IInventoryOwner InventoryOwner { get; }
        void SetCanInteract(bool value);
        void SetInteractorState(AllEntityStates state);
        void InteractWith(ITrigger trigger);
    }
}
