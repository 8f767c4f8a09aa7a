/*
 * Checks crafting and item handling. Recipe.ApplyCraft is tested on its own against hand-built
 * ingredient lists. In the hub scene, the tests pick items up with Fire1, toggle the inventory and
 * equipment windows, and craft at the craft table through the recipe entries' pointer handlers.
 * The scene tests read results back through the names of the player's InventoryOwner items, the
 * text of active TextMeshPro objects picked by name, the windows' active flags and the
 * PlayerStateMachine state.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Implementations;
using Core.Models;
using ScriptableObjects.Models;
using TMPro;
using UnityEngine;
using UnityWrapper.Player;
using UnityWrappers.Items;
using UnityWrappers.Player;
using Xunit;

namespace Game.Tests
{
    public class CraftingTests : HubTest
    {
        /// <summary>
        /// Two item assets shared by every AxeRecipe and ingredient list in this class; neither is
        /// given a name.
        /// </summary>
        static ItemSO Wood = ScriptableObject.CreateInstance<ItemSO>();
        static ItemSO Stone = ScriptableObject.CreateInstance<ItemSO>();

        /// <summary>
        /// Builds a fresh recipe asset on each call that asks for 2 Wood and 1 Stone, and wraps it
        /// in a Recipe.
        /// </summary>
        static Recipe AxeRecipe()
        {
            var data = ScriptableObject.CreateInstance<RecipeCraftSO>();
            data.Name = "Axe";
            data.Ingredients = new List<Ingredient>
            {
                new Ingredient { ItemData = Wood, Amount = 2 },
                new Ingredient { ItemData = Stone, Amount = 1 }
            };
            return new Recipe(data);
        }

        static Ingredient Of(ItemSO item, int amount) => new Ingredient { ItemData = item, Amount = amount };

        [Fact]
        public void ApplyCraftAcceptsExactlyTheRecipesIngredients()
        {
            var recipe = AxeRecipe();
            Assert.True(recipe.ApplyCraft(new List<Ingredient> { Of(Wood, 2), Of(Stone, 1) }));
            // Amounts of one item are summed across entries, and more than enough still passes.
            Assert.True(recipe.ApplyCraft(new List<Ingredient> { Of(Wood, 1), Of(Stone, 1), Of(Wood, 2) }));
            // Too little, a missing item, or an item the recipe does not name all fail.
            Assert.False(recipe.ApplyCraft(new List<Ingredient> { Of(Wood, 1), Of(Stone, 1) }));
            Assert.False(recipe.ApplyCraft(new List<Ingredient> { Of(Wood, 2) }));
            Assert.False(recipe.ApplyCraft(new List<Ingredient> { Of(Wood, 2), Of(Stone, 1), Of(ScriptableObject.CreateInstance<ItemSO>(), 1) }));
            // Entries with no item or no amount are ignored rather than counted as extras.
            Assert.True(recipe.ApplyCraft(new List<Ingredient> { Of(Wood, 2), Of(Stone, 1), Of(null, 3), Of(Stone, 0) }));
        }
    
        /// <summary>
        /// Returns the texts of active objects with the given name that carry a TextMeshProUGUI, in
        /// the order Host.Objects lists them, so the asserts compare ordered sequences.
        /// </summary>
        static IEnumerable<string> Texts(string component) =>
            Host.Objects.Where(g => g.activeInHierarchy && g.GetComponent<TextMeshProUGUI>() != null && g.name == component)
                .Select(g => g.GetComponent<TextMeshProUGUI>().text);

        /// <summary>
        /// Returns the first active recipe entry whose recipe data has this name. First throws if
        /// there is none, so a closed craft window fails the lookup.
        /// </summary>
        static ItemInCraftComponent Entry(string recipe) =>
            Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<ItemInCraftComponent>())
                .First(e => e != null && e.NewRecipe.Data.Name == recipe);

        /// <summary>
        /// Returns inventory item names in inventory order, one per item, so two Wood items appear
        /// twice.
        /// </summary>
        static List<string> Names(PlayerInteractorComponent player) => player.InventoryOwner.Items.Select(i => i.Data.Name).ToList();

        [Fact]
        public void WalkingOntoAnItemAndPressingFire1PicksItUp()
        {
            LoadHub();
            var player = Get<PlayerInteractorComponent>("Player");
            // At x = 1.6 the player is expected to be in reach of "Wood A", which the pickup
            // removes from the scene.
            WalkTo(1.6f);
            Press("Fire1");
            Host.Frames(1);
            Assert.Equal(new[] { "Wood" }, Names(player));
            Assert.DoesNotContain(Host.Objects, g => g.name == "Wood A");

            // Out of every item's range the current trigger is clear, so Fire1 picks up nothing.
            WalkTo(3.2f);
            Press("Fire1");
            Assert.Single(player.InventoryOwner.Items);
        }

        [Fact]
        public void InventoryButtonOpensAndClosesTheInventoryAndEquipmentWindows()
        {
            LoadHub();
            var player = Get<PlayerInteractorComponent>("Player");
            // Two items go straight into the inventory, built from the scene items' data, so the
            // window has entries to show, each with the amount "x 1".
            player.InventoryOwner.AddItem(new Item(Get<ItemComponent>("Wood A").Data, 1));
            player.InventoryOwner.AddItem(new Item(Get<ItemComponent>("Stone A").Data, 1));

            // One Inventory press opens both windows and puts the player in the Inventory state. A
            // second press closes them and returns the player to Free.
            Press("Inventory");
            Assert.True(Find("InventoryWindow").activeSelf);
            Assert.True(Find("EquipmentWindow").activeSelf);
            Assert.Equal(new[] { "x 1", "x 1" }, Texts("Amount"));
            Assert.Equal(AllEntityStates.Inventory, Get<PlayerStateMachine>("Player").CurrentState);

            Press("Inventory");
            Assert.False(Find("InventoryWindow").activeSelf);
            Assert.False(Find("EquipmentWindow").activeSelf);
            Assert.Equal(AllEntityStates.Free, Get<PlayerStateMachine>("Player").CurrentState);
        }

        [Fact]
        public void CraftTableShowsRecipesAndCraftsWhatTheInventoryPaysFor()
        {
            LoadHub();
            var player = Get<PlayerInteractorComponent>("Player");
            // Walking to each pickup spot in turn and pressing Fire1 collects two Wood and one
            // Stone, exactly what the Axe needs.
            foreach (var x in new[] { 1.6f, 4.1f, 6.6f })
            {
                WalkTo(x);
                Press("Fire1");
            }
            Assert.Equal(new[] { "Wood", "Wood", "Stone" }, Names(player));

            // At x = 9, Fire1 opens the craft table: the player enters the Craft state, the
            // inventory window opens and both recipes are listed.
            WalkTo(9f);
            Press("Fire1");
            Assert.Equal(AllEntityStates.Craft, Get<PlayerStateMachine>("Player").CurrentState);
            Assert.True(Find("InventoryWindow").activeSelf);
            Assert.Equal(new[] { "Axe", "Bridge" }, Texts("RecipeName"));

            // Hovering an entry fills the description panel with the recipe's title, description
            // and ingredients; leaving the entry hides the panel.
            Entry("Axe").OnPointerEnter(null);
            Assert.Equal(new[] { "Axe" }, Texts("RecipeTitle"));
            Assert.Equal(new[] { "A sturdy axe." }, Texts("RecipeDescription"));
            Assert.Equal(new[] { "Wood: 2, Stone: 1" }, Texts("RecipeIngredients"));
            Entry("Axe").OnPointerExit(null);
            Assert.False(Find("DescriptionPanel").activeSelf);

            // Bridge is chosen with an inventory that cannot pay for it, so a message is logged
            // and all three items stay.
            Entry("Bridge").OnPointerClick(null);
            Assert.Contains("Not enough ingredients!", Log.ToString());
            Assert.Equal(3, player.InventoryOwner.Items.Count);

            // The Axe costs all three items, so after one frame the inventory holds only the
            // crafted Axe, shown as "x 1".
            Entry("Axe").OnPointerClick(null);
            Host.Frames(1);
            Assert.Equal(new[] { "Axe" }, Names(player));
            Assert.Equal(new[] { "x 1" }, Texts("Amount"));

            // Fire2 closes the craft and inventory windows and frees the player.
            Press("Fire2");
            Assert.False(Find("CraftWindow").activeSelf);
            Assert.False(Find("InventoryWindow").activeSelf);
            Assert.Equal(AllEntityStates.Free, Get<PlayerStateMachine>("Player").CurrentState);
        }

        [Fact]
        public void CraftWindowSpendsNothingUnlessEveryIngredientIsThere()
        {
            LoadHub();
            var player = Get<PlayerInteractorComponent>("Player");
            var wood = Get<ItemComponent>("Wood A").Data;
            // Only two Wood and no Stone, one item short of the Axe's ingredients.
            player.InventoryOwner.AddItem(new Item(wood, 1));
            player.InventoryOwner.AddItem(new Item(wood, 1));
            // Opens the table through InteractWith, skipping the walk and the Fire1 press.
            player.InteractWith(Get<UnityWrapper.GameMechanics.CraftTable>("CraftTable"));

            // The failed click must leave both Wood in place rather than spending part of the
            // ingredients.
            Entry("Axe").OnPointerClick(null);
            Assert.Equal(new[] { "Wood", "Wood" }, Names(player));
        }
    }
}
