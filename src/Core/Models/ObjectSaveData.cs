using System.Collections.Generic;

namespace Core.Models
{
    [System.Serializable]
    public class ObjectSaveData
    {
        /// <summary>
        /// One saved object, matched again by Name on load; Items starts empty so the saver can add
        /// to it at once.
        /// </summary>
        public string Name;
        public bool IsActive;
        public float PositionX;
        public float PositionY;
        public float PositionZ;
        public float Health;
        public List<ItemSaveData> Items = new ();
    }
}
