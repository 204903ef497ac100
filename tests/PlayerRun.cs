using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

// Runs the built player as a user does, against the built server stand-in, each with its own temp data folder.
public sealed class PlayerRun : IDisposable
{
    public readonly string Data = Temp("appdata"), ServerData = Temp("serverdata");
    public string Url { get; private set; }
    Process _server;
    int _port;

    public PlayerRun(bool startServer = true)
    {
        // A port nothing listens on until the server starts: the app then runs offline.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        _port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Url = "http://127.0.0.1:" + _port + "/";
        if (startServer) StartServer();
    }

    static string Temp(string name)
    {
        string d = Path.Combine(Path.GetTempPath(), "rr-" + name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    // player/ and stubs/server/ beside tests/ (bin/<config>/<tfm>), or their folders in an --artifacts-path build.
    static string Built(string project, string artifactsName, string dll)
    {
        string here = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        string[] parts = here.Split(Path.DirectorySeparatorChar);
        int n = parts.Length;
        if (parts[n - 2] == "Tests") return Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(here)), artifactsName, parts[n - 1], dll);
        string root = Path.GetFullPath(Path.Combine(here, "..", "..", "..", ".."));
        return Path.Combine(root, project, "bin", parts[n - 2], parts[n - 1], dll);
    }

    // The repository (the server finds src/StreamingAssets from its working folder).
    public static string Root([CallerFilePath] string here = "")
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(here));
    }

    static Process Start(string dll, string args, string locale = null)
    {
        var p = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args)
        {
            WorkingDirectory = Root(),
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        if (locale != null) p.Environment["LC_ALL"] = locale;
        return Process.Start(p);
    }

    // The device's locale for the player's runs (e.g. "de_DE.UTF-8"); null keeps the machine's.
    public string Locale;

    // More server arguments for the next StartServer (e.g. "--catalogue FILE").
    public string ServerArgs = "";

    // Starts the server on this run's port and waits until it listens.
    public void StartServer()
    {
        _server = Start(Built(Path.Combine("stubs", "server"), "server", "server.dll"), "--port " + _port + " --data \"" + ServerData + "\" " + ServerArgs);
        string line;
        while ((line = _server.StandardOutput.ReadLine()) != null && !line.Contains("Now listening on:")) { }
        if (line == null) throw new Exception("server did not start: " + _server.StandardError.ReadToEnd());
        _server.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
        _server.StandardError.BaseStream.CopyToAsync(Stream.Null);
    }

    public void StopServer()
    {
        if (_server == null) return;
        _server.Kill(true);
        _server.WaitForExit();
        _server.Dispose();
        _server = null;
    }

    // A new user (Australia, the region's default provider) signs up and adds a first project, as the app asks.
    public const string SignUp = @"pick panellogin._regionDD 1
tap panellogin.SignUp
type panelwelcome._nameIF Ann Builder
type panelwelcome._emailIF ann@example.com
type panelwelcome._postcodeIF 2000
type panelwelcome._passwordIF secret123
type panelwelcome._confirmpasswordIF secret123
tap panelwelcome.SaveNewUser
";
    public const string AddProject = @"type paneladdproject._nameIF Cottage
tap paneladdproject.OnStartDate paneladdproject._startdateTXT
date 2027-01-10
tap paneladdproject.OnEndDate paneladdproject._enddateTXT
date 2027-03-20
tap paneladdproject.Add
popup Later
";

    // The same user signs in again.
    public const string SignIn = @"pick panellogin._regionDD 1
tap panellogin.SignIn
type panelsignin._emailIF ann@example.com
type panelsignin._passwordIF secret123
tap panelsignin.SignInUser
";

    // Leaves only the sign-in service's accounts in the data folder (they stand for the service beyond the device): a fresh device.
    public void FreshDataFolder()
    {
        foreach (string f in Directory.GetFiles(Data)) if (Path.GetFileName(f) != "signin_accounts.json") File.Delete(f);
        foreach (string d in Directory.GetDirectories(Data)) Directory.Delete(d, true);
    }

    // Signs in on a fresh device, then plays the rest of the script.
    public string SignInFresh(string then)
    {
        FreshDataFolder();
        return Play(SignIn + then);
    }

    // Runs the player on this run's data folder with the script typed in (and more player arguments, e.g. a tool scene); returns what it printed.
    public string Play(string script, string args = "")
    {
        using (Process p = Start(Built("player", "Player", "player.dll"), "--data \"" + Data + "\" --server " + Url + " " + args, Locale))
        {
            Task<string> output = p.StandardOutput.ReadToEndAsync();
            Task<string> errors = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(script.Replace("\r", "") + "\nquit\n");
            p.StandardInput.Close();
            if (!p.WaitForExit(120000))
            {
                p.Kill(true);
                throw new TimeoutException("player did not end:\n" + output.Result);
            }
            return output.Result;
        }
    }

    public void Dispose()
    {
        StopServer();
        foreach (string d in new[] { Data, ServerData })
        {
            try { Directory.Delete(d, true); } catch (IOException) { }
        }
    }
}
