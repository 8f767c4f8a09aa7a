/*
 * Declares the DialogueDirector component, which has no fields or methods.
 */
using Core.Interfaces;
using Core.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UnityWrappers.GameMechanics.Dialogue
{
    public class DialogueDirector : MonoBehaviour
    {

    }
}
