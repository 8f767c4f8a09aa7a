using System.Collections.Generic;
using Core.Interfaces;
using Core.Models;

namespace Core.Implementations
{
    /// <summary>
    /// Items in the order they came; each added item is its own entry, so stacks are not merged.
    /// </summary>
    public class Inventory : IInventoryOwner
    {
        private readonly List<Item> _items = new List<Item>();

        public IReadOnlyList<Item> Items => _items;

        public void AddItem(Item item)
        {
            _items.Add(item);
        }

        public void RemoveItem(Item item)
        {
            _items.Remove(item);
        }
    }
}
