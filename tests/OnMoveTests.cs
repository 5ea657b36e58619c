/*
 * Tests how opponent ball moves sent over UDP are handled. Each test builds a packet with
 * OnMove.Send and catches it on a local socket that the game uses as its server. It feeds the
 * packet back through OnMove.ReceiveUdp, steps the engine, and checks whether the position reached
 * the opponent's ball rigidbody or was held back or dropped.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class OnMoveTests : IDisposable
{
    // The server's UDP side, for this test: it receives what OnMove.Send writes.
    private readonly UdpClient server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
    private readonly TestGame game;

    public OnMoveTests()
    {
        OnMove.ResetPacketCounter();
        // Passing this socket's port makes the game send its UDP packets here instead of to the
        // in-process server.
        game = new TestGame(((IPEndPoint)server.Client.LocalEndPoint).Port);
        Assert.True(game.RunUntil(() => GameManager.Instance != null && GameObject.Find("PlayAsGuestButton") != null));
        // Local id 1 differs from the opponent ids 2 and 3 used below, so their packets count as
        // remote.
        GolfNetworkManager.Instance.ClientID = 1;
        // Without a timeout, Receive in Sent would block forever if no packet came.
        server.Client.ReceiveTimeout = 5000;
    }

    public void Dispose()
    {
        game.Dispose();
        server.Dispose();
    }

    // A move as the game sends it, received back from the wire.
    private byte[] Sent(uint matchId, Vector3 position, int packetId)
    {
        OnMove.Send(matchId, position, Vector3.zero, packetId);
        IPEndPoint from = null;
        byte[] packet;
        // Loops until a datagram whose first byte is 73 arrives, discarding any other datagram the
        // game sends to this port.
        do
        {
            packet = server.Receive(ref from);
        }
        while (packet[0] != 73);
        return packet;
    }

    private static GolfPlayer Opponent(uint id)
    {
        GameManager.Instance.AddPlayer(id, 0, "Rival" + id, "user" + id);
        return GameManager.Instance.GetPlayerById(id);
    }

    [Fact]
    public void AReceivedMoveMovesThatOpponentOnce()
    {
        GolfPlayer rival = Opponent(2);
        byte[] packet = Sent(2, new Vector3(4f, 1f, 6f), 5);
        Assert.Equal(33, packet.Length);

        OnMove.ReceiveUdp(packet);
        Engine.Step();
        Assert.Equal(new Vector3(4f, 1f, 6f), rival.BallRigidbody.position);

        // Moving the ball elsewhere and stepping again shows the packet was applied in one step
        // only and not replayed on later frames.
        rival.MoveInstantly(new Vector3(-10f, 1f, 0f), true);
        Engine.Step();
        Assert.Equal(new Vector3(-10f, 1f, 0f), rival.BallRigidbody.position);
    }

    [Fact]
    public void OnlyTheNewestPacketOfAPlayerIsKept()
    {
        GolfPlayer rival = Opponent(2);
        // With ids 7, 5 and 7 in that order, 5 is older than the 7 already held and is dropped,
        // and the second 7 is not newer either, so x stays 7 rather than 6.
        OnMove.ReceiveUdp(Sent(2, new Vector3(7f, 1f, 0f), 7));
        OnMove.ReceiveUdp(Sent(2, new Vector3(5f, 1f, 0f), 5));
        OnMove.ReceiveUdp(Sent(2, new Vector3(6f, 1f, 0f), 7));

        Engine.Step();

        Assert.Equal(new Vector3(7f, 1f, 0f), rival.BallRigidbody.position);
    }

    [Fact]
    public void TheLocalPlayersOwnPacketsAreNeverApplied()
    {
        GolfPlayer self = Opponent(2);
        GolfNetworkManager.Instance.ClientID = 2;
        Vector3 before = self.BallRigidbody.position;

        OnMove.ReceiveUdp(Sent(2, new Vector3(9f, 1f, 9f), 3));
        Engine.Step();

        Assert.Equal(before, self.BallRigidbody.position);
    }

    [Fact]
    public void APacketForAPlayerNotYetKnownWaitsForIt()
    {
        OnMove.ReceiveUdp(Sent(3, new Vector3(2f, 1f, 8f), 4));
        Engine.Step();

        GolfPlayer late = Opponent(3);
        Engine.Step();

        Assert.Equal(new Vector3(2f, 1f, 8f), late.BallRigidbody.position);
    }
}
