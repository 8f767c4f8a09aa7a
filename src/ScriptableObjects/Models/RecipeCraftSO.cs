/*
 * Editor-creatable crafting recipe: a name and description, the list of Ingredient entries it
 * needs, and the ItemSO it produces.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjects.Models
{
    [CreateAssetMenu(fileName = "RecipeData", menuName = "Recipe")]
    public class RecipeCraftSO : ScriptableObject
    {
        public string Name;

        [TextArea]
        public string Description;

        public List<Ingredient> Ingredients;

        public ItemSO Result;


    }
}
