/*
 * Exchanges ball movement over UDP in a fixed binary layout and applies the newest received state
 * to each remote player. Send packs a type byte, packet id, match id, position and velocity, and
 * ReceiveUdp unpacks the same layout after skipping the type byte. Received packets go into a
 * static buffer that holds only the newest packet per match id. EvaluatePacket consumes that
 * packet once per player and then empties the slot. ResetPacketCounter runs at match start so that
 * high packet ids from a previous match do not block the new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GameState;
using golf;

public class OnMove : BaseCallbackHandler
{
    public class MoveData
    {
        public uint packetId;
        public uint matchId;
        public Vector3 position;
        public Vector3 velocity;
        public float rtt;
    }

    /// <summary>
    /// Maps a sender's match id to its latest unconsumed packet; a null value means the last packet
    /// was already applied.
    /// </summary>
    private static Dictionary<uint, MoveData> udpBufferDictionary = new Dictionary<uint, MoveData>(); // 1 element per player.

    // Callback
    public OnMove()
    {
    }

    public static void ResetPacketCounter()
    {
        udpBufferDictionary.Clear();
    }

    public static void Send(uint playerMatchId, Vector3 kPos, Vector3 kVelocity, int currentSentId)
    {
        // The leading byte identifies the message type, which is why receivers start reading at
        // offset 1.
        byte networkMessageType = NetworkEventHandler.MOVE_UDP_TYPE;
        byte[] bytesMessageType = new byte[] { networkMessageType };

        // BitConverter uses the machine's byte order, so both ends must share it; the int id is
        // written as 4 bytes and read back as a UInt32.
        byte[] packetId = BitConverter.GetBytes(currentSentId); // packetId
        byte[] kMatchId = BitConverter.GetBytes(playerMatchId);

        byte[] kPosX = BitConverter.GetBytes(kPos.x);
        byte[] kPosY = BitConverter.GetBytes(kPos.y);
        byte[] kPosZ = BitConverter.GetBytes(kPos.z);

        byte[] kVelocityX = BitConverter.GetBytes(kVelocity.x);
        byte[] kVelocityY = BitConverter.GetBytes(kVelocity.y);
        byte[] kVelocityZ = BitConverter.GetBytes(kVelocity.z);

        // Layout is 1 type byte, 4 bytes packet id, 4 bytes match id, 12 bytes position and 12
        // bytes velocity, 33 bytes in all.
        byte[] arrToSend = bytesMessageType.Concat(packetId).Concat(kMatchId).Concat(kPosX).Concat(kPosY).Concat(kPosZ).Concat(kVelocityX).Concat(kVelocityY).Concat(kVelocityZ).ToArray();


        GolfNetworkManager.Instance.SendRequest(NetworkManager.ConnectionType.Udp, arrToSend);
    }

    public static void ReceiveUdp(byte[] byteArray)
    {
        MoveData move = new MoveData();

        // Reading starts at offset 1 to skip the type byte, and each field advances by its size;
        // for example position.x is read at 1 + 4 + 4 = 9.
        int currentByte = sizeof(byte);

        move.packetId = BitConverter.ToUInt32(byteArray, currentByte);
        currentByte += sizeof(UInt32);

        move.matchId = BitConverter.ToUInt32(byteArray, currentByte);//to see playerNumber
        currentByte += sizeof(UInt32);

        Vector3 position;
        position.x = BitConverter.ToSingle(byteArray, currentByte);
        currentByte += sizeof(float);
        position.y = BitConverter.ToSingle(byteArray, currentByte);
        currentByte += sizeof(float);
        position.z = BitConverter.ToSingle(byteArray, currentByte);
        currentByte += sizeof(float);
        move.position = position;

        Vector3 velocity;
        velocity.x = BitConverter.ToSingle(byteArray, currentByte);
        currentByte += sizeof(float);
        velocity.y = BitConverter.ToSingle(byteArray, currentByte);
        currentByte += sizeof(float);
        velocity.z = BitConverter.ToSingle(byteArray, currentByte);
        currentByte += sizeof(float);
        move.velocity = velocity;

        // RTT is not carried in the packet, so received moves always have zero RTT.
        move.rtt = 0f;

        AddPacket(move);
    }

    public static void AddPacket(MoveData newPacket) // keeps only the newest packet per player
    {
        // A new sender gets a placeholder with packet id 0, so its first packet is stored only if
        // its id is above 0.
        if(!udpBufferDictionary.ContainsKey(newPacket.matchId))
        {
            udpBufferDictionary.Add(newPacket.matchId, new MoveData());
        }
        MoveData packetInBuffer = udpBufferDictionary[newPacket.matchId];
        // Older or duplicate ids are dropped: a stored id of 7 rejects 5 and 7 but accepts 8.
        // After a packet is consumed the slot is null, so the next packet is accepted whatever its
        // id.
        if (packetInBuffer == null || newPacket.packetId > packetInBuffer.packetId)
        {
            udpBufferDictionary[newPacket.matchId] = newPacket;
        }
    }

    public static void EvaluatePacket(uint matchId, float currentTime)
    {
        // I want the packet relevant to this player (matchId)...the structure is maintained as Dictionary<matchId, packetinfo> so I just get the info from the playerMatchId
        MoveData moveData = udpBufferDictionary.ContainsKey(matchId) ? udpBufferDictionary[matchId] : null;
        if(moveData != null)
        { 
            uint playerNumber = moveData.matchId; //playerNumber that send packet
            float rtt = moveData.rtt; //rtt from packet
            // Packets carrying the local client's own id are skipped and stay in the buffer.
            if (playerNumber == GolfNetworkManager.Instance.ClientID) // playerNumber coincide with the matchId of player
            {
                return;
            }

            GolfPlayer playerMoved = GameManager.Instance.GetPlayerById(playerNumber);

            // If the player is not found yet, the packet stays buffered and is tried again on the
            // next call.
            if (playerMoved != null)
            {
                playerMoved.Move(moveData.velocity, moveData.position, rtt);
                // I don't want to evaluate this packet anymore, so I clear its buffer slot
                udpBufferDictionary[matchId] = null;
            }
        }
    }
}
