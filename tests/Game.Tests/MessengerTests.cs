using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game's messages to an object's listeners.
	public class MessengerTests
	{
		// Removing a handler that was never added leaves the count and the other handlers as they were.
		[Fact]
		public void RemovingAHandlerThatIsNotThereKeepsTheOthers()
		{
			Start.Boot();
			var listener = new GameObject("Listener");
			int calls = 0;
			Callback one = () => calls += 1;
			Messenger.AddListener(listener, "Ping", one);
			Messenger.AddListener(listener, "Ping", (Callback)(() => calls += 10));
			Messenger.RemoveListener(listener, "Ping", (Callback)(() => { }));
			Messenger.RemoveListener(listener, "Ping", one);
			Messenger.Send(listener, "Ping");
			Assert.Equal(10, calls);
		}
	}
}
