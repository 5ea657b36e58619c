using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game as the example starts it: the server stand-in in-process on loopback, the preloader
/// scene and the engine's frames, each letting a little real time pass for the sockets.
/// </summary>
internal sealed class TestGame : IDisposable
{
    public readonly GameServer.Server Server;

    [ModuleInitializer]
    internal static void FindAssets()
    {
        Application.dataPath = Path.GetFullPath(typeof(TestGame).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "Assets").Value);
    }

    /// <param name="gameUdpPort">Where the game sends its UDP packets, if not to the server stand-in.</param>
    public TestGame(int gameUdpPort = 0)
    {
        Engine.Reset();
        Preloader.PreloadEndOperation = false;
        FirstGameplayTutorial.IsLocked = true;
        LuckyShotManager.IsLocked = true;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "golf-test-" + Guid.NewGuid().ToString("N"));
        int tcpPort = FreePort();
        int udpPort = FreePort();
        Server = new GameServer.Server(tcpPort, udpPort, Application.dataPath);
        Server.Start();
        Scenes.Register();
        PreloaderScene.Build();
        GolfNetworkManager.Instance.CurrentServerData.TcpPort = tcpPort;
        GolfNetworkManager.Instance.CurrentServerData.UdpPort = gameUdpPort != 0 ? gameUdpPort : udpPort;
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Runs frames until the condition holds, for at most the given real seconds.</summary>
    public bool RunUntil(Func<bool> condition, float realSeconds = 20f)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(realSeconds);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
            {
                return false;
            }
            Engine.Step();
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>Clicks the button of the object, once it shows.</summary>
    public void Tap(string name)
    {
        RunUntil(() => GameObject.Find(name) != null);
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
    }

    public void Dispose()
    {
        Engine.Reset();
        Server.Stop();
    }
}
