/*
 * Runs a branching conversation from a DialogueSO in this UI window. StartDialogue shows the
 * window and enters the first entry of Notes. Each node entered through SetCurrentNode fires its
 * start trigger, types its text letter by letter, and then either shows choice buttons or
 * schedules an automatic Continue. Continue and MakeChoice fire the leaving node's end triggers
 * and follow nextNodeID by a lookup in the same list; a blank, unknown or "END" target closes the
 * window. CloseDialogue resets the shared state (active flag, data, current node, coroutines) and
 * notifies listeners through OnDialogueClosed and the UIManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ScriptableObjects.Models;
using Core.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogueWindowComponent : MonoBehaviour
{
    [Header("UI Elements")]
    [SerializeField] private TextMeshProUGUI speakerNameText;
    [SerializeField] private TextMeshProUGUI dialogueText;
    [SerializeField] private Transform choicesContainer;
    [SerializeField] private GameObject choiceButtonPrefab;
    [Header("Settings")]
    [SerializeField] private float typingSpeed = 0.05f;
    [SerializeField] private float autoContinueDelay = 1f;

    private DialogueSO currentDialogueData;
    private DialogueNote currentNode;
    private Coroutine typingCoroutine;
    /// <summary>
    /// Guards Continue, MakeChoice and the delayed auto-continue, so calls that arrive after
    /// CloseDialogue do nothing.
    /// </summary>
    private bool isDialogueActive = false;

    public event Action OnDialogueClosed;

    /// <summary>
    /// The window stays hidden until StartDialogue activates it.
    /// </summary>
    private void Awake() { gameObject.SetActive(false); }

    public void StartDialogue(DialogueSO dialogueData)
    {
        if (dialogueData == null || dialogueData.Notes == null || dialogueData.Notes.Count == 0)
        {
            Debug.LogError("Invalid dialogue data");
            return;
        }

        currentDialogueData = dialogueData;
        isDialogueActive = true;
        // The object must be active before SetCurrentNode, because Unity cannot start the typing
        // and auto-continue coroutines on an inactive GameObject.
        gameObject.SetActive(true);
        SetCurrentNode(dialogueData.Notes[0]);
    }

    public void Continue()
    {
        if (!isDialogueActive || currentNode == null) return;
        // Nodes with choices advance only through MakeChoice, so a click or the timer does nothing
        // here.
        if (currentNode.choices != null && currentNode.choices.Count > 0) return;
        // A click stops this node's auto-continue, so it cannot later skip the next node.
        StopAllCoroutines();

        currentNode.onNodeEnd?.onTrigger?.Invoke();

        if (string.IsNullOrWhiteSpace(currentNode.nextNodeID) || currentNode.nextNodeID == "END")
        {
            Debug.Log($"End of dialogue reached. nextNodeID: '{currentNode.nextNodeID}'");
            // Its end trigger has run, so CloseDialogue must not run it again.
            currentNode = null;
            CloseDialogue();
            return;
        }

        Debug.Log($"Moving to next node: {currentNode.nextNodeID}");
        var nextNode = FindNodeByID(currentNode.nextNodeID);
        SetCurrentNode(nextNode);
    }

    public void MakeChoice(int choiceIndex)
    {
        if (!isDialogueActive || currentNode == null) return;
        if (currentNode.choices == null || choiceIndex >= currentNode.choices.Count) return;

        var selectedChoice = currentNode.choices[choiceIndex];
        // The buttons are destroyed first because DisplayChoices clears them only when the next
        // node has choices of its own.
        ClearChoices();

        selectedChoice.onChoiceSelected?.onTrigger?.Invoke();
        // The choice's own trigger fires before the node's end trigger.
        currentNode.onNodeEnd?.onTrigger?.Invoke();

        if (string.IsNullOrWhiteSpace(selectedChoice.nextNodeID) || selectedChoice.nextNodeID == "END")
        {
            Debug.Log($"End of dialogue reached from choice. nextNodeID: '{selectedChoice.nextNodeID}'");
            currentNode = null;
            CloseDialogue();
            return;
        }

        Debug.Log($"Moving to next node from choice: {selectedChoice.nextNodeID}");
        var nextNode = FindNodeByID(selectedChoice.nextNodeID);
        SetCurrentNode(nextNode);
    }

    public void CloseDialogue()
    {
        // Still set only when the dialogue is closed mid-node. The end paths in Continue and
        // MakeChoice clear currentNode first, so the end trigger fires once.
        if (currentNode != null)
        {
            currentNode.onNodeEnd?.onTrigger?.Invoke();
        }
        
        if (typingCoroutine != null)
        {
            StopCoroutine(typingCoroutine);
            typingCoroutine = null;
        }

        // Остановить все корутины в этом объекте
        StopAllCoroutines();
        
        isDialogueActive = false;
        gameObject.SetActive(false);

        currentDialogueData = null;
        currentNode = null;
        
        OnDialogueClosed?.Invoke();
        UIManager.Instance?.HideDialogueUI();
    }

    private void ClearChoices()
    {
        foreach (Transform child in choicesContainer)
            Destroy(child.gameObject);
    }

    private void SetCurrentNode(DialogueNote node)
    {
        // A null node, such as an unknown nextNodeID returned from FindNodeByID, ends the dialogue
        // instead of leaving the window empty.
        if (node == null) { currentNode = null; CloseDialogue(); return; }
        
        currentNode = node;
        currentNode.onNodeStart?.onTrigger?.Invoke();
        DisplayCurrentNode();
    }

    private void DisplayCurrentNode()
    {
        if (currentNode == null) return;

        if (speakerNameText != null)
            speakerNameText.text = currentNode.speakerName;

        if (typingCoroutine != null)
            StopCoroutine(typingCoroutine);
        
        typingCoroutine = StartCoroutine(TypeText(currentNode.text));

        // Choice nodes wait for a button. Any other node with a non-empty nextNodeID, "END"
        // included, auto-continues, and Continue then decides whether to close.
        if (currentNode.choices != null && currentNode.choices.Count > 0)
        {
            DisplayChoices(currentNode.choices);
        }
        else if (!string.IsNullOrEmpty(currentNode.nextNodeID))
        {
            StartCoroutine(WaitAndContinue());
        }
    }

    private IEnumerator WaitAndContinue()
    {
        Debug.Log($"Waiting to continue from {currentNode.nodeID}");
        // Waits for the typing to finish plus a pause; with the defaults, a 20-character line
        // waits 20 × 0.05 + 1 = 2 seconds.
        yield return new WaitForSeconds(currentNode.text.Length * typingSpeed + autoContinueDelay);
        Debug.Log($"Wait finished, continuing from {currentNode.nodeID}");
        
        // The window may have closed during the wait.
        if (isDialogueActive)
        {
            Continue();
        }
    }

    private DialogueNote FindNodeByID(string nodeID)
    {
        if (currentDialogueData == null || currentDialogueData.Notes == null)
            return null;

        // Linear scan; with duplicate nodeIDs the first match in Notes wins.
        foreach (var note in currentDialogueData.Notes)
        {
            if (note.nodeID == nodeID)
            {
                return note;
            }
        }

        Debug.LogWarning($"Node with ID {nodeID} not found");
        return null;
    }

    private void DisplayChoices(List<DialogueChoice> choices)
    {
        foreach (Transform child in choicesContainer)
            Destroy(child.gameObject);

        for (int i = 0; i < choices.Count; i++)
        {
            var choice = choices[i];
            var choiceButton = Instantiate(choiceButtonPrefab, choicesContainer);
            var button = choiceButton.GetComponent<Button>();
            var choiceText = choiceButton.GetComponentInChildren<TextMeshProUGUI>();

            choiceText.text = choice.choiceText;
            // All closures created in this for loop share the variable i, so without this copy
            // every button would pass choices.Count.
            int index = i;
            button.onClick.AddListener(() => MakeChoice(index));
        }
    }

    private IEnumerator TypeText(string text)
    {
        dialogueText.text = "";
        foreach (char letter in text.ToCharArray())
        {
            // One letter is added per typingSpeed seconds, so the full line appears after
            // text.Length × typingSpeed.
            dialogueText.text += letter;
            yield return new WaitForSeconds(typingSpeed);
        }
    }
}
