/*
 * Serializable record of one saved item: its id, name and quantity.
 */
namespace Core.Models
{
    [System.Serializable]
    public class ItemSaveData
    {
        public string ItemId;
        public string ItemName;
        public int Quantity;
    }
}
