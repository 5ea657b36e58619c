/*
 * A Unity asset holding which server to reach; NetworkManager reads Host and the two ports from
 * it.
 */
using UnityEngine;

public class ServerDataSO : ScriptableObject
{
    public enum ServerCategory
    {
        Production,
        LocalTest
    }

    public ServerCategory Category = ServerCategory.Production;
    public string Host = "127.0.0.1";
    public int TcpPort = 7777;
    public int UdpPort = 7778;
}
