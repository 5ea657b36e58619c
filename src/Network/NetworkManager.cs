/*
 * The constructor points UDP at the server and starts two background reader threads. One of those
 * threads makes the TCP connection itself, so the constructor returns before TCP is up, and until
 * then a TCP Send only logs a warning. Outgoing req messages get the same Base128 length prefix
 * the TCP reader expects and are written on the caller's thread. Close sets the shared closed flag
 * before closing both sockets, so the exceptions this causes in the readers are not logged and,
 * for TCP, not reported as a disconnect.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using golf;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The TCP and UDP connection to the server: TCP carries length-prefixed (varint) req messages
/// both ways, UDP raw packets. Sockets are read on background threads and everything received is
/// handed to the main thread.
/// </summary>
public class NetworkManager
{
    /// <summary>
    /// Picks the transport in Send: only Tcp depends on the connection made by the reader thread,
    /// while the UDP socket gets its remote end point in the constructor.
    /// </summary>
    public enum ConnectionType
    {
        Tcp,
        Udp
    }

    /// <summary>
    /// Connected on the TCP reader thread, not in the constructor.
    /// </summary>
    private readonly TcpClient tcp = new TcpClient();
    private readonly UdpClient udp = new UdpClient();
    /// <summary>
    /// The four callbacks are only ever invoked through Engine.RunOnMainThread, never directly on a
    /// reader thread.
    /// </summary>
    private readonly Action connected;
    private readonly Action<req> messageReceived;
    private readonly Action<byte[]> packetReceived;
    private readonly Action disconnected;
    /// <summary>
    /// Null until ReadTcp connects; it is set on the reader thread and read by Send on whichever
    /// thread sends.
    /// </summary>
    private NetworkStream stream;
    /// <summary>
    /// Written by Close and read by both reader threads, hence volatile; it tells an intended
    /// shutdown apart from a lost connection.
    /// </summary>
    private volatile bool closed;

    public NetworkManager(ServerDataSO server, Action connected, Action<req> messageReceived, Action<byte[]> packetReceived, Action disconnected)
    {
        this.connected = connected;
        this.messageReceived = messageReceived;
        this.packetReceived = packetReceived;
        this.disconnected = disconnected;

        // Connect on a UdpClient only fixes the default remote end point, so Send(data, length)
        // needs no address each time.
        udp.Connect(server.Host, server.UdpPort);
        // Both readers are background threads, so they do not keep the process alive.
        new Thread(ReadUdp) { IsBackground = true }.Start();
        new Thread(() => ReadTcp(server)) { IsBackground = true }.Start();
    }

    /// <summary>
    /// Frames the message with a varint length prefix: a 10-byte body goes out as 11 bytes, 0x0A
    /// then the body. Over UDP the same framed bytes form one datagram.
    /// </summary>
    public void Send(ConnectionType type, req message)
    {
        MemoryStream buffer = new MemoryStream();
        Serializer.SerializeWithLengthPrefix(buffer, message, PrefixStyle.Base128);
        Send(type, buffer.ToArray());
    }

    public void Send(ConnectionType type, byte[] data)
    {
        // Only TCP needs the stream; a UDP send goes ahead even before TCP connects.
        if (type == ConnectionType.Tcp && stream == null)
        {
            Debug.LogWarning("Not connected: message not sent");
            return;
        }
        try
        {
            if (type == ConnectionType.Tcp)
            {
                stream.Write(data, 0, data.Length);
            }
            else
            {
                udp.Send(data, data.Length);
            }
        }
        catch (Exception e)
        {
            // A lost connection is reported by the TCP reader.
            Debug.LogWarning("Not sent over " + type + ": " + e.Message);
        }
    }

    /// <summary>
    /// Setting closed first matters: the closes below make the blocked reads throw, and the readers
    /// check the flag to stay silent and skip the disconnected callback.
    /// </summary>
    public void Close()
    {
        closed = true;
        tcp.Close();
        udp.Close();
    }

    private void ReadTcp(ServerDataSO server)
    {
        try
        {
            // Blocks this thread; a failed connect lands in the catch and, unless closed, ends in
            // disconnected without connected ever running.
            tcp.Connect(server.Host, server.TcpPort);
            stream = tcp.GetStream();
            Engine.RunOnMainThread(connected);
            while (true)
            {
                // Blocks until a whole length-prefixed message has arrived; a null result, when
                // the stream ends before a new prefix, ends the loop.
                req message = Serializer.DeserializeWithLengthPrefix<req>(stream, PrefixStyle.Base128);
                if (message == null)
                {
                    break;
                }
                // message is a new local on each pass, so each queued lambda keeps its own
                // message.
                Engine.RunOnMainThread(() => messageReceived(message));
            }
        }
        catch (Exception e)
        {
            if (!closed)
            {
                Debug.LogWarning("Connection lost: " + e.Message);
            }
        }
        // Reached after a clean end of stream and after an exception alike, so disconnected runs
        // once unless Close came first.
        if (!closed)
        {
            Engine.RunOnMainThread(disconnected);
        }
    }

    private void ReadUdp()
    {
        // Receive fills this with the sender's end point; the value is not read afterwards.
        IPEndPoint from = null;
        while (!closed)
        {
            try
            {
                byte[] packet = udp.Receive(ref from);
                // Checked again after the blocking Receive, so a packet that arrives while Close
                // runs is dropped.
                if (!closed)
                {
                    Engine.RunOnMainThread(() => packetReceived(packet));
                }
            }
            catch (Exception e)
            {
                // A refused datagram shows up here too; only Close ends the loop.
                if (!closed)
                {
                    Debug.LogWarning("UDP: " + e.Message);
                }
            }
        }
    }
}
