using System.Collections.Generic;
using Core.Implementations;
using ScriptableObjects.Models;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CraftingTests : HubTest
    {
        static ItemSO Wood = ScriptableObject.CreateInstance<ItemSO>();
        static ItemSO Stone = ScriptableObject.CreateInstance<ItemSO>();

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
    }
}
