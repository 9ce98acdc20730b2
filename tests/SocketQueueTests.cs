/*
 * Tests that messages taken from the shared GameSocketManager queue reach the static handler
 * matching their "Msg" field in order, that overflow discards older entries, and that
 * PrioritizeMsg jumps the queue. Parallel runs are disabled because every test shares one
 * singleton queue and the static handlers.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The queue rules of GameSocketManager that every table message goes through.
public class SocketQueueTests : IDisposable
{
	readonly GameSocketManager gsm = GameSocketManager.Instance;
	readonly List<int> seen = new List<int>();

	public SocketQueueTests()
	{
		// Empties messages left over from an earlier test so each test starts from an empty queue.
		while (gsm.Dequeue() != null) {
		}
		// Joins record n and winners record -n, so seen shows both order and message type.
		GameSocketManager.MESSAGE_PLAYER_JOINED = m => seen.Add((int)m["n"]);
		GameSocketManager.MESSAGE_GAME_WINNER = m => seen.Add(-(int)m["n"]);
	}

	public void Dispose()
	{
		GameSocketManager.MESSAGE_PLAYER_JOINED = null;
		GameSocketManager.MESSAGE_GAME_WINNER = null;
	}

	static JsonData Msg(Message m, int n)
	{
		// Msg carries the enum's integer value, which the queue uses to pick the handler.
		return JsonMapper.ToObject("{\"Msg\":" + (int)m + ",\"n\":" + n + "}");
	}

	void Drain()
	{
		while (gsm.Dequeue() != null) {
		}
	}

	[Fact]
	public void DequeueCallsTheHandlerNamedAfterTheMessage()
	{
		gsm.Enqueue(Msg(Message.MESSAGE_PLAYER_JOINED, 1));
		gsm.Enqueue(Msg(Message.MESSAGE_GAME_WINNER, 2));
		Drain();
		Assert.Equal(new[] { 1, -2 }, seen);
	}

	[Fact]
	public void AFullQueueOfThirtyKeepsOnlyTheNewest()
	{
		// Thirty-one messages, one past thirty; expecting only 31 means all thirty earlier entries
		// are dropped.
		for (int i = 1; i <= 31; i++) {
			gsm.Enqueue(Msg(Message.MESSAGE_PLAYER_JOINED, i));
		}
		Drain();
		Assert.Equal(new[] { 31 }, seen);
	}

	[Fact]
	public void PrioritizeMsgPutsTheMessageFirstAndCapsAtFifteen()
	{
		gsm.Enqueue(Msg(Message.MESSAGE_PLAYER_JOINED, 1));
		gsm.Enqueue(Msg(Message.MESSAGE_PLAYER_JOINED, 2));
		gsm.PrioritizeMsg(Msg(Message.MESSAGE_GAME_WINNER, 3));
		Drain();
		Assert.Equal(new[] { -3, 1, 2 }, seen);

		seen.Clear();
		// With fifteen queued, the prioritized message is expected to be the only survivor.
		for (int i = 1; i <= 15; i++) {
			gsm.Enqueue(Msg(Message.MESSAGE_PLAYER_JOINED, i));
		}
		gsm.PrioritizeMsg(Msg(Message.MESSAGE_GAME_WINNER, 16));
		Drain();
		Assert.Equal(new[] { -16 }, seen);
	}
}
