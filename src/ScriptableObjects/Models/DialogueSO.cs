/*
 * Editor-creatable asset holding the ordered list of DialogueNote entries that make up one
 * dialogue.
 */
using Core.Models;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjects.Models
{
    [CreateAssetMenu(fileName = "DialogueData", menuName = "Dialogue Container Data")]
    public class DialogueSO : ScriptableObject
    {
        public List<DialogueNote> Notes;
    }

}
