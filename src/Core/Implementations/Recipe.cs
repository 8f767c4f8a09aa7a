/*
 * Checks a list of supplied ingredients against a recipe's required ingredients and reports
 * success or failure; nothing is consumed or produced here.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ScriptableObjects.Models;
using Core.Interfaces;

namespace Core.Implementations
{
    public class Recipe : IRecipe
    {
        public RecipeCraftSO Data { get; private set; }

        public Recipe(RecipeCraftSO data)
        {
            Data = data;
        }

        public bool ApplyCraft(List<Ingredient> inputItems)
        {
            if (!ValidateIngredients(inputItems))
            {
                Debug.LogWarning("Invalid ingredients for recipe: " + Data.Name);
                return false;
            }

            Debug.Log($"Craft successful: {Data.Name}");
            return true;
        }

        bool ValidateIngredients(List<Ingredient> inputItems)
        {
            // Both sides drop null items and non-positive amounts, then sum amounts per item, so
            // two entries of 1 wood count as 2 wood.
            var inputGroups = inputItems.Where(i => i.ItemData != null && i.Amount > 0)
                .GroupBy(i => i.ItemData)
                .ToDictionary(g => g.Key, g => g.Sum(i => i.Amount));

            var requiredGroups = Data.Ingredients.Where(i => i.ItemData != null && i.Amount > 0)
                .GroupBy(i => i.ItemData)
                .ToDictionary(g => g.Key, g => g.Sum(i => i.Amount));

            // Passes only if every required item is present in at least its required total and no
            // other item type was supplied. With 2 wood required, 3 wood passes, but 2 wood plus 1
            // stone fails.
            return requiredGroups.All(r => inputGroups.ContainsKey(r.Key) && inputGroups[r.Key] >= r.Value) &&
                   inputGroups.All(i => requiredGroups.ContainsKey(i.Key));
        }
    }
}
