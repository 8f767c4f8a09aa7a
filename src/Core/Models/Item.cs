/*
 * Runtime item that pairs an ItemSO definition with a quantity, both set only by the constructor.
 */
using Core.Interfaces;
using ScriptableObjects.Models;

namespace Core.Models
{
    public class Item : IItem
    {
        public ItemSO Data { get; private set; }
        public int Quantity { get; private set; }

        public Item(ItemSO data, int quantity)
        {
            Data = data;
            Quantity = quantity;
        }
    }
}
