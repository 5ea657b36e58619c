/*
 * Persistent network singleton. Awake builds the dispatcher and creates every BaseCallbackHandler
 * subclass so each registers its messages; Start opens the connection with callbacks for connect,
 * TCP messages, raw UDP packets and disconnect. While connected, Update enforces the timeout and
 * sends a ping each interval over both transports, and pang replies set RTT.
 */
using System;
using golf;
using UnityEngine;

public class GolfNetworkManager : MonoBehaviour
{
    public static GolfNetworkManager Instance;

    public ServerDataSO CurrentServerData;
    public float PingInterval = 1f;
    public float ConnectionTimeout = 10f;

    public uint ClientID;

    private NetworkManager connection;
    private bool connected;
    private int pingId;
    private float pingSentTime;
    private float lastReceivedTime;

    public NetworkEventHandler Events { get; private set; }

    public float RTT { get; private set; }

    public float MaxRTT { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Events = new NetworkEventHandler();
        // Each handler registers its messages in its constructor.
        foreach (Type type in typeof(BaseCallbackHandler).Assembly.GetTypes())
        {
            if (type.IsSubclassOf(typeof(BaseCallbackHandler)))
            {
                // Each handler needs a public parameterless constructor; the instance is not
                // stored, and it stays alive through the delegates it registers.
                Activator.CreateInstance(type);
            }
        }
    }

    void Start()
    {
        // Raw UDP packets go straight to the dispatcher and do not refresh lastReceivedTime.
        connection = new NetworkManager(CurrentServerData, OnConnected, OnMessageReceived, Events.OnPacketReceived, OnDisconnected);
    }

    void Update()
    {
        if (!connected)
        {
            return;
        }
        float now = Time.realtimeSinceStartup;
        // While the timeout is off, the clock is kept current so turning it on does not disconnect
        // at once.
        if (!OnTimeOutState.IsConnectionTimeoutEnabled)
        {
            lastReceivedTime = now;
        }
        else if (now - lastReceivedTime > ConnectionTimeout)
        {
            // With ConnectionTimeout 10 and the last message at 100 s, a frame at 110.5 s
            // disconnects.
            Debug.LogWarning("Connection timed out");
            OnDisconnected();
            return;
        }
        // Both pings carry the same id, so a reply over either transport matches UpdateRTT, and
        // the later reply overwrites RTT.
        if (now - pingSentTime >= PingInterval)
        {
            pingId++;
            pingSentTime = now;
            OnPing.Send(NetworkManager.ConnectionType.Tcp, pingId, RTT);
            OnPing.Send(NetworkManager.ConnectionType.Udp, pingId, RTT);
        }
    }

    void OnDestroy()
    {
        if (connection != null)
        {
            connection.Close();
        }
    }

    public void SendRequest(NetworkManager.ConnectionType type, req request)
    {
        // Needs Start to have created the connection first.
        connection.Send(type, request);
    }

    public void SendRequest(NetworkManager.ConnectionType type, byte[] data)
    {
        connection.Send(type, data);
    }

    public void UpdateRTT(pang pangData)
    {
        // A reply to an older ping is late and says nothing of the current RTT.
        if (pangData.id == pingId)
        {
            RTT = Time.realtimeSinceStartup - pingSentTime;
            // The highest RTT since the last UpdateMAXRTT.
            MaxRTT = Math.Max(MaxRTT, RTT);
        }
    }

    public void UpdateMAXRTT(game_starting gameStarting)
    {
        // A new match measures its maximum from the current RTT.
        MaxRTT = RTT;
    }

    private void OnConnected()
    {
        Debug.Log("Connected to " + CurrentServerData.Host);
        connected = true;
        // Starts the timeout clock from the moment of connecting.
        lastReceivedTime = Time.realtimeSinceStartup;
        LoginManager.Instance.OnConnected();
    }

    private void OnMessageReceived(req message)
    {
        // Any TCP message counts as a sign of life for the timeout.
        lastReceivedTime = Time.realtimeSinceStartup;
        Events.OnMessageReceived(message);
    }

    private void OnDisconnected()
    {
        Debug.LogWarning("Disconnected from " + CurrentServerData.Host);
        // Clearing the flag stops the pings and timeout checks in Update.
        connected = false;
        connection.Close();
        // The lucky shot manager may not exist yet, so it is checked before being told.
        if (LuckyShotManager.Instance != null)
        {
            LuckyShotManager.Instance.OnDisconnectReceived();
        }
        OnGiftAction.OnDisconnectReceived();
    }
}
