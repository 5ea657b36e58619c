/*
 * Dispatches server traffic: TCP messages go by type to the handlers combined for that type, and
 * raw UDP packets go by their first byte to OnMove or OnPang.
 */
using System;
using System.Collections.Generic;
using golf;
using UnityEngine;

public class NetworkEventHandler
{
    public delegate void EventHandler(object sender, OnMessageReceivedEventArgs e);

    public class OnMessageReceivedEventArgs : EventArgs
    {
        public req response;
    }

    // The first byte of a UDP packet: see OnMove.Send and OnPing.Send (the server echoes a ping as its pang).
    public const byte MOVE_UDP_TYPE = 73;
    private const byte PANG_UDP_TYPE = 11;

    private readonly Dictionary<req.type_enum, EventHandler> handlers = new Dictionary<req.type_enum, EventHandler>();

    public void RegisterEvent(req.type_enum type, EventHandler handler)
    {
        EventHandler registered;
        handlers.TryGetValue(type, out registered);
        // Combining with a missing handler gives the new one alone; registering the same handler
        // twice makes it run twice.
        handlers[type] = registered + handler;
    }

    public void OnMessageReceived(req message)
    {
        EventHandler handler;
        if (handlers.TryGetValue(message.type, out handler))
        {
            // Combined handlers run in registration order, all with the same arguments.
            handler(this, new OnMessageReceivedEventArgs { response = message });
        }
        else
        {
            Debug.LogWarning("No handler for message " + message.type);
        }
    }

    public void OnPacketReceived(byte[] packet)
    {
        // An empty packet has no first byte, so this index throws.
        switch (packet[0])
        {
            case MOVE_UDP_TYPE:
                OnMove.ReceiveUdp(packet);
                break;
            case PANG_UDP_TYPE:
                OnPang.ReceiveUdp(packet);
                break;
            default:
                Debug.LogWarning("Unknown UDP packet type " + packet[0]);
                break;
        }
    }
}
