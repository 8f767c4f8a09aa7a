/*
 * Serializable save root holding a list of per-object save records, empty by default.
 */
using System.Collections.Generic;

namespace Core.Models
{
    [System.Serializable]
    public class GameSaveData
    {
        public List<ObjectSaveData> ObjectsData = new ();
    }
}
