/*
 * Item data with an amount that the Inspector keeps at 1 or more.
 */
using System;
using UnityEngine;

namespace ScriptableObjects.Models
{
    [Serializable]
    public struct Ingredient
    {
        public ItemSO ItemData;

        [Min(1)]
        public int Amount;
    }
}
