/*
 * Asset that lists every item definition and builds, on first use, an ID-to-item lookup used when
 * saved inventories are restored.
 */
using UnityEngine;
using System.Collections.Generic;
using ScriptableObjects.Models;

namespace UnityWrappers.GameMechanics.SaveSystem
{
    [CreateAssetMenu(fileName = "ItemDatabase", menuName = "Game/Item Database")]
    public class ItemDatabase : ScriptableObject
    {
        public List<ScriptableObjects.Models.ItemSO> _allItems; // вкладывать SO чисто в этом классе

        private Dictionary<string, ScriptableObjects.Models.ItemSO> _itemsDictionary;

        /// <summary>
        /// Rebuilds the lookup from _allItems; when an ID repeats, the first entry in the list is
        /// kept and later ones are ignored.
        /// </summary>
        public void Initialize()
        {
            _itemsDictionary = new Dictionary<string, ScriptableObjects.Models.ItemSO>();
            foreach (var item in _allItems)
            {
                if (!_itemsDictionary.ContainsKey(item.ID))
                {
                    _itemsDictionary.Add(item.ID, item);
                }
            }
        }

        /// <summary>
        /// Builds the lookup on first use; an unknown ID logs a warning and returns null, which
        /// RestoreItems skips. Edits to _allItems made later are not seen until Initialize runs
        /// again.
        /// </summary>
        public ScriptableObjects.Models.ItemSO GetItemById(string id)
        {
            if (_itemsDictionary == null)
            {
                Initialize();
            }

            if (_itemsDictionary.TryGetValue(id, out var item))
            {
                return item;
            }

            Debug.LogWarning($"Item with ID {id} not found in database");
            return null;
        }
    }
}
