/*
 * Makes a GameObject saveable by reporting its name, active flag and position, and by reading and
 * rewriting the inventory of an IInteractor on the same object. The interactor is filled in by
 * OnValidate in the editor or by Awake, which also checks that it really implements IInteractor.
 * SaveSystemWrapper reads Items when saving and calls RestoreItems when loading.
 */
using Core.Interfaces;
using Core.Models;
using UnityEngine;
using UnityWrappers.Player;
using System.Collections.Generic;
using System.Linq;
using System;
using ScriptableObjects.Models;

namespace UnityWrappers.GameMechanics.SaveSystem
{

    public class SavebleObjectComponent : MonoBehaviour, ISaveble
    {
        /// <summary>
        /// Stored as a MonoBehaviour so Unity can serialize the reference; each use casts it back
        /// to IInteractor.
        /// </summary>
        [SerializeField] private MonoBehaviour _interactorComponent;

        public string NameEntity => gameObject.name;
        public bool IsActive => gameObject.activeSelf;
        public Vector3 Position => transform.position;

        /// <summary>
        /// Returns a new list on every call, empty when there is no interactor or inventory, so
        /// callers never get null or the live collection.
        /// </summary>
        public List<Item> Items
        {
            get
            {
                if (_interactorComponent is IInteractor interactor)
                {
                    return interactor.InventoryOwner?.Items?.ToList() ?? new List<Item>();
                }
                return new List<Item>();
            }
        }

        /// <summary>
        /// Fixed value that does not follow any health component.
        /// </summary>
        public float Health => 100f;

        /// <summary>
        /// Editor-time search that runs only when the field is blank; a reference that is already
        /// set is left alone.
        /// </summary>
        private void OnValidate()
        {
            if (_interactorComponent == null)
            {
                _interactorComponent = GetComponent<IInteractor>() as MonoBehaviour;
            }
        }
        /// <summary>
        /// Drops an assigned component that is not an IInteractor, with an error, then searches the
        /// same GameObject so a usable interactor can still be found.
        /// </summary>
        private void Awake()
        {
            if (_interactorComponent != null && !(_interactorComponent is IInteractor))
            {
                Debug.LogError($"Компонент {_interactorComponent.name} не реализует интерфейс IInteractor!");
                _interactorComponent = null;
            }

            // Автопоиск если не назначен
            if (_interactorComponent == null)
            {
                _interactorComponent = GetComponent<IInteractor>() as MonoBehaviour;
            }
        }

        /// <summary>
        /// Replaces rather than merges: the inventory is emptied first, then each saved ID is
        /// looked up and added with its saved quantity. Unknown IDs are skipped, and without an
        /// interactor or inventory nothing changes.
        /// </summary>
        public void RestoreItems(List<ItemSaveData> itemsData, ItemDatabase database)
        {
            if (_interactorComponent is IInteractor interactor)
            {
                if (interactor.InventoryOwner != null)
                {
                    ClearInventory(interactor.InventoryOwner);

                    foreach (var itemData in itemsData)
                    {
                        var itemSO = database.GetItemById(itemData.ItemId);
                        if (itemSO != null)
                        {
                            var newItem = new Item(itemSO, itemData.Quantity);
                            interactor.InventoryOwner.AddItem(newItem);
                        }
                    }
                }
            }
        }

        private void ClearInventory(IInventoryOwner inventory)
        {
            // Works on a copy because RemoveItem can change inventory.Items while it is being
            // walked.
            var itemsCopy = inventory.Items.ToList();

            if (itemsCopy.Count == 0)
            {
                return;
            }

            // A removal that throws is logged and skipped, so the rest still go; the final count
            // is the size of the copy, not the number actually removed.
            foreach (var item in itemsCopy)
            {
                try
                {
                    inventory.RemoveItem(item);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Ошибка при удалении предмета {item.Data?.Name}: {ex.Message}");
                }
            }

            Debug.Log($"Инвентарь очищен. Удалено предметов: {itemsCopy.Count}");
        }
    }
}
