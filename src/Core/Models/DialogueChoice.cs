/*
 * Serializable dialogue data: a choice holds its label, the id of the node it leads to,
 * conditions, an event trigger and game state modifiers, and a condition names a variable, a
 * comparison and typed values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Models 
{
    [System.Serializable]
    public class DialogueChoice
    {
        public string choiceText;
        public string nextNodeID;
        public List<DialogueCondition> conditions;
        public DialogueEventTrigger onChoiceSelected;
        public List<GameStateModifier> gameStateModifiers;
    }

    [System.Serializable]
    public class DialogueCondition
    {
        public ConditionType conditionType;
        public string variableName;
        public ComparisonOperator comparison;
        public int intValue;
        public bool boolValue;
        public string stringValue;

        public bool CheckCondition()
        {
            return true;
        }
    }

    [System.Serializable]
    public class DialogueEventTrigger
    {
        /// <summary>
        /// Wrapping the UnityEvent in a serializable class lets listeners be assigned in the
        /// Inspector.
        /// </summary>
        public UnityEvent onTrigger;
    }
}
