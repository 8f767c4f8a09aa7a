/*
 * Drives the dialogue window through the hub, first as a player does and then by calling the
 * window directly. In the first test, walking to the speaker and pressing Fire1 puts the player in
 * the Dialogue state and opens the window. The line then types out over several frames, and Next
 * and the choice buttons move it on. When the dialogue ends, the window closes on its own and the
 * player returns to Free. The second test builds scripts in code with Script and Ask, then calls
 * Continue and MakeChoice to check when a dialogue closes and how often a node's end trigger runs.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Models;
using ScriptableObjects.Models;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityWrapper.Player;
using Xunit;

namespace Game.Tests
{
    public class DialogueTests : HubTest
    {
        static string Text(string name) => Get<TextMeshProUGUI>(name).text;

        /// <summary>
        /// Finds an active object whose TextMeshProUGUI shows exactly this text and returns the
        /// Button on its parent. First throws when no visible label matches, so a missing choice
        /// fails the test with an exception.
        /// </summary>
        static Button Choice(string text) =>
            Host.Objects.Where(g => g.activeInHierarchy && g.GetComponent<TextMeshProUGUI>()?.text == text)
                .Select(g => g.transform.parent.GetComponent<Button>()).First(b => b != null);

        /// <summary>
        /// Reads the player's state machine fresh on each access, so it reflects the state after
        /// the most recent frames.
        /// </summary>
        static AllEntityStates State => Get<PlayerStateMachine>("Player").CurrentState;

        [Fact]
        public void TalkingToTheHermitTypesAdvancesOffersChoicesAndCloses()
        {
            LoadHub();
            WalkTo(15.2f);
            Press("Fire1");
            Assert.Equal(AllEntityStates.Dialogue, State);
            Assert.True(Find("DialogueWindow").activeSelf);
            Assert.Equal("Old Hermit", Text("Speaker"));
            // Six frames in, the line has begun ("Hel") but is not complete, which shows the text
            // is typed out over frames.
            Host.Frames(6);
            Assert.StartsWith("Hel", Text("Line"));
            Assert.NotEqual("Hello, traveller.", Text("Line"));

            // The window's Next button goes on before the auto-continue would, but not past a choice.
            Get<Button>("Next").OnPointerClick(null);
            Host.Frames(84);
            Assert.Equal("Need a way out?", Text("Line"));
            // On a node that offers choices, Next leaves the line unchanged and the choice buttons
            // appear instead.
            Get<Button>("Next").OnPointerClick(null);
            Host.Frames(1);
            Assert.Equal("Need a way out?", Text("Line"));
            Assert.NotNull(Choice("Yes"));
            Assert.NotNull(Choice("No"));

            Choice("Yes").OnPointerClick(null);
            // Choosing Yes leads to "Go east." within 30 frames. Sixty more frames close the
            // window with no input and give control back to the player.
            Host.Frames(30);
            Assert.Equal("Go east.", Text("Line"));
            Host.Frames(60);
            Assert.False(Find("DialogueWindow").activeSelf);
            Assert.Equal(AllEntityStates.Free, State);

            // Fire1 pressed right after the close, at the same spot, does not reopen the window.
            Press("Fire1");
            Assert.False(Find("DialogueWindow").activeSelf);
            Assert.Equal(AllEntityStates.Free, State);
        }

        /// <summary>
        /// Wraps the notes in a fresh DialogueSO made with ScriptableObject.CreateInstance, so each
        /// script is separate from the scene's assets.
        /// </summary>
        static DialogueSO Script(params DialogueNote[] notes)
        {
            var so = ScriptableObject.CreateInstance<DialogueSO>();
            so.Notes = notes.ToList();
            return so;
        }

        /// <summary>
        /// Builds a node with ID "ask" and text "?", with one DialogueChoice for each (Text, Next)
        /// pair, in the given order.
        /// </summary>
        static DialogueNote Ask(params (string Text, string Next)[] choices) => new DialogueNote
        {
            nodeID = "ask", text = "?",
            choices = choices.Select(c => new DialogueChoice { choiceText = c.Text, nextNodeID = c.Next }).ToList()
        };

        [Fact]
        public void ContinueAndMakeChoiceCloseOnEndEmptyOrUnknownAndIgnoreAChoicePastTheList()
        {
            LoadHub();
            var window = Get<DialogueWindowComponent>("DialogueWindow");

            // A node's end trigger runs once when the dialogue ends on it.
            int ended = 0;
            var end = new DialogueEventTrigger { onTrigger = new UnityEvent() };
            end.onTrigger.AddListener(() => ended++);
            var ask = Ask(("a", "END"));
            ask.onNodeEnd = end;
            UIManager.Instance.ShowDialogueUI(Script(ask));
            // Index 3 is past a one-choice list and is ignored. Continue also keeps the window
            // open, because this node waits for a choice.
            window.MakeChoice(3);
            Assert.True(Find("DialogueWindow").activeSelf);
            window.Continue();
            Assert.True(Find("DialogueWindow").activeSelf);
            window.MakeChoice(0);
            Assert.False(Find("DialogueWindow").activeSelf);
            Assert.Equal(1, ended);

            // An empty next ID and one that names no node both close the window once the choice is
            // made.
            foreach (var next in new[] { "", "nowhere" })
            {
                UIManager.Instance.ShowDialogueUI(Script(Ask(("a", next))));
                window.MakeChoice(0);
                Assert.False(Find("DialogueWindow").activeSelf);
            }

            // A node with no next ID waits for Continue, which then ends the dialogue.
            UIManager.Instance.ShowDialogueUI(Script(new DialogueNote { nodeID = "only", text = "Hi", onNodeEnd = end }));
            // The window is still open after 120 frames, so a node without a next ID does not
            // auto-continue.
            Host.Frames(120);
            Assert.True(Find("DialogueWindow").activeSelf);
            window.Continue();
            Assert.False(Find("DialogueWindow").activeSelf);
            // The counter reaches 2 because the same trigger object is attached to both dialogues
            // that ended on it.
            Assert.Equal(2, ended);
        }
    }
}
