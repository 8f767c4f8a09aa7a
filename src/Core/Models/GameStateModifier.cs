/*
 * Serializable description of a change to a named game variable, with int and bool operands.
 */
using UnityEngine;

namespace Core.Models 
{
    [System.Serializable]
    public class GameStateModifier
    {
        public string variableName;
        public ModificationType modificationType;
        public int intValue;
        public bool boolValue;
    }
}
