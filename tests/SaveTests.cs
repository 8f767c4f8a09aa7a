/*
 * Checks saving with F5 and loading with F6 in the hub, using savegame.json in the temporary
 * persistentDataPath each test gets. The save is read back with JsonUtility to check the player's
 * name, active flag, position, health and items. Loading restores the position and replaces the
 * inventory with the saved items. Write builds save files by hand to test an empty item list and
 * IDs that are not in the item database.
 */
using System.IO;
using System.Linq;
using Core.Models;
using UnityEngine;
using UnityWrappers.Items;
using UnityWrappers.Player;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : HubTest
    {
        static string SavePath => Path.Combine(Application.persistentDataPath, "savegame.json");

        static string[] Names => Get<PlayerInteractorComponent>("Player").InventoryOwner.Items.Select(i => i.Data.ID).ToArray();

        [Fact]
        public void F5SavesAndF6RestoresPositionAndItems()
        {
            LoadHub();
            Press("F6");
            // Loading before any save only logs that no save file was found.
            Assert.Contains("Файл сохранения не найден", Log.ToString());

            // Walking to 1.6 and pressing Fire1 picks up the wood, so the save holds one item with
            // ID "wood", name "Wood" and quantity 1.
            WalkTo(1.6f);
            Press("Fire1");
            float saved = PlayerX;
            Press("F5");
            var json = File.ReadAllText(SavePath);
            var data = JsonUtility.FromJson<GameSaveData>(json);
            var player = Assert.Single(data.ObjectsData);
            Assert.Equal("Player", player.Name);
            Assert.True(player.IsActive);
            Assert.Equal(saved, player.PositionX, 3);
            Assert.Equal(100f, player.Health);
            var item = Assert.Single(player.Items);
            Assert.Equal(("wood", "Wood", 1), (item.ItemId, item.ItemName, item.Quantity));

            // Picking up the stone after saving and then loading brings the player back to the
            // saved x and leaves only the wood.
            WalkTo(6.6f);
            Press("Fire1");
            Assert.Equal(new[] { "wood", "stone" }, Names);
            Press("F6");
            Assert.Equal(saved, PlayerX, 3);
            Assert.Equal(new[] { "wood" }, Names);
        }

        static void Write(params string[] ids)
        {
            var data = new GameSaveData();
            var player = new ObjectSaveData { Name = "Player", IsActive = true, PositionX = 3f };
            foreach (var id in ids) player.Items.Add(new ItemSaveData { ItemId = id, ItemName = id, Quantity = 1 });
            data.ObjectsData.Add(player);
            File.WriteAllText(SavePath, JsonUtility.ToJson(data, true));
        }

        [Fact]
        public void LoadSkipsUnknownIdsAndKeepsTheInventoryWhenTheSavedListIsEmpty()
        {
            LoadHub();
            var inventory = Get<PlayerInteractorComponent>("Player").InventoryOwner;
            inventory.AddItem(new Item(Get<ItemComponent>("Stone A").Data, 1));

            // With an empty saved list, the player still moves to x 3, but the inventory keeps the
            // stone that was added earlier.
            Write();
            Press("F6");
            Assert.Equal(3f, PlayerX, 3);
            Assert.Equal(new[] { "stone" }, Names);

            // "ghost" is skipped with a log line, while "axe" replaces the whole inventory, so the
            // stone is gone.
            Write("ghost", "axe");
            Press("F6");
            Assert.Equal(new[] { "axe" }, Names);
            Assert.Contains("Item with ID ghost not found in database", Log.ToString());
        }
    }
}
