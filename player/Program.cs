// Stands in for Unity's player: starts the app (options, data folder, server address), runs frames, then reads the typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

static class player
{
    // A polling coroutine can keep the engine busy for ever, so a wait stops after this many frames.
    const int maxFrames = 600;

    static int Main(string[] args)
    {
        string data = "appdata", script = null, tool = null, streaming = null;
        var files = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            bool value = i + 1 < args.Length;
            if (a == "--data" && value) data = args[++i];
            else if (a == "--server" && value) scene.server = new Uri(args[++i]);
            else if (a == "--script" && value) script = args[++i];
            else if (a == "--scene" && value) tool = args[++i];
            else if (a == "--streaming" && value) streaming = args[++i];
            else files.Add(a);
        }
        Directory.CreateDirectory(data);
        PlayerHost.PersistentDataPath = Path.GetFullPath(data);
        PlayerHost.StreamingAssetsPath = Path.GetFullPath(streaming ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        PlayerHost.LoadScene = scene.Load;

        if (tool == null) scene.Load(0); else scene.LoadTool(tool, files.ToArray());
        Settle(0);
        using (TextReader input = script == null ? Console.In : new StreamReader(script))
        {
            commands.Run(input);
        }
        PlayerHost.Quit();
        return 0;
    }

    // Runs n frames, or (n = 0) at least one frame and then until nothing is running.
    public static void Settle(int n)
    {
        if (n > 0)
        {
            for (int i = 0; i < n; i++) PlayerHost.RunFrame();
            return;
        }
        PlayerHost.RunFrame();
        for (int i = 1; i < maxFrames && PlayerHost.Busy; i++) PlayerHost.RunFrame();
    }
}
