/*
 * Checks InteractionService against the hub's player interactor and a wood item. TryInteract fails
 * for a trigger that is not registered, when the player cannot interact, or when the item is
 * unavailable; otherwise it succeeds and the item goes into the inventory. Registering or
 * unregistering the same trigger twice raises its event only once.
 */
using Core.Implementations;
using UnityWrappers.Items;
using UnityWrappers.Player;
using Xunit;

namespace Game.Tests
{
    public class InteractionTests : HubTest
    {
        [Fact]
        public void InteractionServiceLetsOnlyRegisteredAvailableTriggersBeUsed()
        {
            LoadHub();
            var service = new InteractionService();
            var player = Get<PlayerInteractorComponent>("Player");
            var wood = Get<ItemComponent>("Wood A");
            int activated = 0, deactivated = 0;
            service.OnTriggerActivated += _ => activated++;
            service.OnTriggerDeactivated += _ => deactivated++;

            Assert.False(service.TryInteract(wood, player));
            service.RegisterTrigger(wood);
            service.RegisterTrigger(wood);
            Assert.Equal(1, activated);

            player.SetCanInteract(false);
            Assert.False(service.TryInteract(wood, player));
            player.SetCanInteract(true);
            wood.SetAvailable(false);
            Assert.False(service.TryInteract(wood, player));
            wood.SetAvailable(true);
            Assert.True(service.TryInteract(wood, player));
            // A successful interaction puts exactly one item into the player's inventory.
            Assert.Single(player.InventoryOwner.Items);

            service.UnregisterTrigger(wood);
            service.UnregisterTrigger(wood);
            Assert.Equal(1, deactivated);
        }
    }
}
