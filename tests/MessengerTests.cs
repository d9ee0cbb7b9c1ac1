/*
 * Checks that Messenger.Broadcast reaches each listener registered through a Messenger.Listener,
 * with typed arguments, and that RemoveAllListener takes away only that listener's handlers.
 */
using System.Collections.Generic;
using Xunit;

public class MessengerTests
{
    [Fact]
    public void BroadcastReachesListenersWithTheirArgumentsUntilRemoved()
    {
        Messenger.Broadcast<int>("TEST_NOBODY_LISTENS", 1);   // Main broadcasts every packet: nobody listening is fine

        List<string> got = new List<string>();
        Messenger.Listener a = new Messenger.Listener();
        Messenger.Listener b = new Messenger.Listener();
        a.AddListener("TEST_EVENT", () => got.Add("a"));
        a.AddListener<long, long, long>("TEST_EVENT3", (x, y, z) => got.Add("a" + (x + y + z)));
        b.AddListener("TEST_EVENT", () => got.Add("b"));

        Messenger.Broadcast("TEST_EVENT");
        Messenger.Broadcast<long, long, long>("TEST_EVENT3", 1, 2, 3);
        a.RemoveAllListener();
        Messenger.Broadcast("TEST_EVENT");
        Messenger.Broadcast<long, long, long>("TEST_EVENT3", 1, 2, 3);
        b.RemoveAllListener();

        // The first round gives a and b, then a with 1+2+3 = 6. After a is removed, only b is
        // left, and TEST_EVENT3 reaches nobody.
        Assert.Equal(new[] { "a", "b", "a6", "b" }, got);
    }
}
