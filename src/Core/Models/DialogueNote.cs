/*
 * Serializable dialogue node holding a speaker, text, an id, a default next node id, choices,
 * conditions and start and end event triggers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Models 
{
    [System.Serializable]
    public class DialogueNote
    {
        [TextArea(3, 5)]
        public string text; 
        public string speakerName;
        public List<DialogueChoice> choices;
        public string nodeID;
        public string nextNodeID; 
        
        public DialogueEventTrigger onNodeStart;
        public DialogueEventTrigger onNodeEnd;
        
        public List<DialogueCondition> conditions;
    }
}
