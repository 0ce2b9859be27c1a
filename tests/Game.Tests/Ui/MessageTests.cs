/*
 * Checks how the message manager hands out pooled labels. A first message at the default position
 * takes slot 0. A second message there while the first is showing is refused with -1. A message at
 * its own world position takes slot 1. Once the first message has run its course, its label is
 * back at zero scale, and the next request gets slot 2.
 */
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
	public class MessageTests : UiTest
	{
		[Fact]
		public void MessagesShowOnPooledLabelsOnePerPositionUntilTheyFinish()
		{
			GuiCamera();
			new GameObject("GameManager", typeof(GameManager));
			// The prefab is built inactive so its icon array can be set before Awake runs; the
			// test then expects the Warning style to switch on the icon at index 1.
			GameObject prefab = Inactive("MessageLabel", typeof(exSpriteFont), typeof(MessageLabel));
			GameObject warning = new GameObject("WarningIcon");
			warning.transform.parent = prefab.transform;
			prefab.GetComponent<MessageLabel>().icons = new GameObject[] { null, warning };
			prefab.SetActive(true);
			GameObject go = Inactive("Messages");
			MessageDisplayManager messages = go.AddComponent<MessageDisplayManager>();
			messages.label = prefab.GetComponent<MessageLabel>();
			// A pool of three labels, so the indices the test can see are 0, 1 and 2.
			messages.messageElementPool = 3;
			messages.textDisplayMode = TextDisplayMode.ForceUpper;
			go.SetActive(true);
			PlayerLoop.Frame();

			int first = messages.DisplayMessage("Too close!", MessageStyle.Warning);
			// Same default position while slot 0 is still showing, so the manager answers -1
			// instead of a label index.
			int busy = messages.DisplayMessage("Again", MessageStyle.Default);
			int elsewhere = messages.DisplayMessage("+10", new Vector3(2f, 2f, 0f));
			PlayerLoop.Seconds(0.3f);

			Assert.Equal(0, first);
			Assert.Equal(-1, busy);
			Assert.Equal(1, elsewhere);
			MessageLabel shown = messages.labels[0];
			Assert.Equal("TOO CLOSE!", shown.font.text);
			Assert.Equal(Vector3.one, shown.transform.localScale);
			Assert.True(shown.icons[1].activeSelf);
			Assert.Equal(new Vector3(2f, 2f, 0f), messages.labels[1].transform.position);

			// By now 1.3 seconds have passed in all, which is long enough for the first label to
			// have finished and scaled down to zero.
			PlayerLoop.Seconds(1f);
			Assert.Equal(Vector3.zero, shown.transform.localScale);
			Assert.Equal(2, messages.DisplayMessage("Park!"));
		}
	}
}
