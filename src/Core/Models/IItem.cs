using ScriptableObjects.Models;

namespace Core.Models
{
    /// <summary>
    /// Контракт для предметов
    /// </summary>
    public interface IItem
    {
        ItemSO Data { get; }
    }
}
