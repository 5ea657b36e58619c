// The host's part: starts the server stand-in on loopback, loads the preloader scene and runs the
// engine's frames until stdin closes. Each stdin line is the player's input: "tap NAME" clicks the
// button of the object NAME, "drag X1 Y1 X2 Y2" drags the pointer from one screen point to the other
// (a shot), "back" presses the device's back key, "server COMMAND" goes to the server stand-in.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // Real seconds that a tap waits for its button to show, as the player waits for the screen.
    const float TAP_WAIT = 10f;
    // Real seconds run once stdin has closed, for the answers still on their way.
    const float END_WAIT = 2f;

    public static void Main()
    {
        Application.dataPath = Path.GetFullPath(typeof(Program).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "Assets").Value);
        GameServer.Server server = new GameServer.Server(assetsPath: Application.dataPath);
        server.Start();
        Scenes.Register();
        SceneManager.LoadSceneAsync(PreloaderScene.NAME);

        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!lines.IsCompleted)
        {
            string line;
            if (lines.TryTake(out line))
            {
                Handle(line, server);
            }
            Frame();
        }
        for (float end = Time.realtimeSinceStartup + END_WAIT; Time.realtimeSinceStartup < end;)
        {
            Frame();
        }
        server.Stop();
    }

    // The sockets work in real time: each simulated frame lets a little of it pass.
    static void Frame()
    {
        Engine.Step();
        Thread.Sleep(1);
    }

    static void Handle(string line, GameServer.Server server)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "tap")
        {
            Tap(words[1]);
        }
        else if (words.Length == 5 && words[0] == "drag")
        {
            Drag(Point(words[1], words[2]), Point(words[3], words[4]));
        }
        else if (words.Length == 1 && words[0] == "back")
        {
            Input.PressKey(KeyCode.Escape);
        }
        else if (words.Length > 1 && words[0] == "server")
        {
            Console.WriteLine(server.Command(string.Join(" ", words, 1, words.Length - 1)));
        }
        else if (words.Length > 0)
        {
            Console.WriteLine("input: tap NAME | drag X1 Y1 X2 Y2 | back | server COMMAND");
        }
    }

    static void Tap(string name)
    {
        GameObject target;
        for (float until = Time.realtimeSinceStartup + TAP_WAIT; (target = GameObject.Find(name)) == null && Time.realtimeSinceStartup < until;)
        {
            Frame();
        }
        Button button = target != null ? target.GetComponent<Button>() : null;
        if (button == null || !button.interactable)
        {
            Console.WriteLine("tap " + name + ": no button to tap");
            return;
        }
        Console.WriteLine("tap " + name);
        button.onClick.Invoke();
    }

    // Press at the first point, move to the second, release there: one frame each.
    static void Drag(Vector3 from, Vector3 to)
    {
        Console.WriteLine("drag " + from + " -> " + to);
        Input.SetPointer(from, true);
        Frame();
        Input.SetPointer(to, true);
        Frame();
        Input.SetPointer(to, false);
    }

    static Vector3 Point(string x, string y)
    {
        return new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0f);
    }
}
