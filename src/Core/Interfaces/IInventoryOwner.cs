using System.Collections.Generic;
using Core.Models;

namespace Core.Interfaces
{
    /// <summary>
    /// Контракт для объектов, которые могут хранить предметы
    /// </summary>
    public interface IInventoryOwner
    {
        IReadOnlyList<Item> Items { get; }
        void AddItem(Item item);
        void RemoveItem(Item item);
    }
}
