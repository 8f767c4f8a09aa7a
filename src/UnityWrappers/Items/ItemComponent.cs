/*
 * World pickup: on interaction it adds its one-unit Item to the interactor's inventory and
 * destroys itself, after showing the item's world sprite while it lies in the scene.
 */
using ScriptableObjects.Models;
using TMPro;
using UnityEngine;
using UnityWrappers.LevelDesign;
using UnityWrappers.Player;
using Core.Interfaces;
using Core.Models;

namespace UnityWrappers.Items
{
    public class ItemComponent : TriggerWrapperBase, IItem
    {
        [SerializeField] private ItemSO _data;
        public ItemSO Data => _data;
        /// <summary>
        /// Created in Start when nothing has set it before, always with quantity 1.
        /// </summary>
        public Item Item { get; private set; }
        /// <summary>
        /// This component's own flag, separate from the base trigger's availability; it starts true
        /// and turns false only on pickup, so SetAvailable on the base does not block pickup.
        /// </summary>
        public bool IsAvailable { get; private set; } = true;

        private void Start()
        {
            if (Item == null)
            {
                Item = new Item(Data, 1);
            }

            if (_data != null)
            {
                var spriteRenderer = GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = _data.SpriteEntity;
                }
                else
                {
                    Debug.LogWarning("SpriteRenderer not found on " + gameObject.name);
                }

            }
        }

        public override void Interact(IInteractor interactor)
        {
            if (!IsAvailable) return;
           
            PerformPickup(interactor);
        }

        private void PerformPickup(IInteractor interactor)
        {
            if (interactor != null)
            {
                interactor.InventoryOwner.AddItem(Item);
                // Cleared before Destroy so a second Interact in the same frame cannot add the
                // item again; Destroy takes effect at the end of the frame, so Data is still
                // readable for the log.
                IsAvailable = false;

                Destroy(gameObject);
                Debug.Log($"Picked up: {Data.Name}");
            }
        }
    }
}
