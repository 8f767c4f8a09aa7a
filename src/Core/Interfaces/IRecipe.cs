/*
 * Crafting recipe backed by RecipeCraftSO data; ApplyCraft reports success for the given
 * ingredients.
 */
using ScriptableObjects.Models;
using System.Collections.Generic;

namespace Core.Interfaces
{
    public interface IRecipe
    {
        RecipeCraftSO Data { get; }
        bool ApplyCraft(List<Ingredient> inputItems);
    }
}
