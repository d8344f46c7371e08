using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class JoinTests
{
    // the host program, run as a second process on this machine
    class HostProgram : IDisposable
    {
        Process process;
        List<string> printed = new List<string>();

        public HostProgram()
        {
            // Runs the same game from the test output folder as a separate process.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Novawar.Host.dll"));
            start.RedirectStandardInput = start.RedirectStandardOutput = true;
            process = Process.Start(start);
            // Output lines arrive on another thread, so every use of the list takes the lock.
            process.OutputDataReceived += (sender, line) => { lock (printed) printed.Add(line.Data); };
            process.BeginOutputReadLine();
        }

        public void Do(params string[] commands)
        {
            foreach (string command in commands) process.StandardInput.WriteLine(command);
        }

        public bool Printed(string line) { lock (printed) return printed.Contains(line); }

        public void Dispose()
        {
            // The host program never exits by itself. Waiting lets it go before the next test
            // starts.
            process.Kill();
            process.WaitForExit();
        }
    }

    static int FreePort()
    {
        // Port 0 lets the system pick a free port. The listener is stopped so the host program can
        // bind it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // runs frames in real time until the condition holds
    static void Until(Func<bool> condition)
    {
        // At most 1000 frames about 20 ms apart, roughly 20 seconds. The assert then fails if the
        // condition still does not hold.
        for (int i = 0; i < 1000 && !condition(); i++)
        {
            StandIn.Frame();
            Thread.Sleep(20);
        }
        Assert.True(condition());
    }

    static void Join(int port, string name)
    {
        World.Start();
        // Fields 1, 2 and 3 take the name, server address and port.
        World.Do("click Join game", "type 1 " + name, "type 2 127.0.0.1", "type 3 " + port, "click Join");
    }

    [Fact]
    public void AClientGetsTheHostsLevelAndSettingsAndBothListBothPlayers()
    {
        int port = FreePort();
        using (HostProgram host = new HostProgram())
        {
            // Field 5 sets the kill limit to 2 on the host.
            host.Do("click Host game", "type 1 Ann", "type 3 " + port, "click Add Asteroids (Deathmatch)", "click Add Derelict (Fleet Battle)", "type 5 2", "click Start");
            Until(() => host.Printed("[button] SPAWN!"));
            Join(port, "Bob");
            Until(() => World.Shows("[label] Bob joined the game"));
            // The client takes the kill limit from the host, not from its own menu.
            Assert.Equal(2, World.Find<DeathMatch>().killLimit);
            World.Do("hold F1");
            Until(() => World.Shows("[box] Ann") && World.Shows("[box] Bob"));
            host.Do("hold F1");
            Until(() => host.Printed("[box] Bob"));

            // the host's scoreboard names a player this client does not know: the entries after it still read right
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectsOfType(typeof(Player)).Cast<Player>().First(p => p.playerName == "Ann").gameObject);
            Until(() => !World.Shows("[box] Ann"));
            Assert.True(World.Shows("[box] Bob"));
            host.Do("click next level");
            // The next map is a Fleet Battle, so Bob's fourth cell is his team, 2.
            Until(() => World.Shows("[box] Bob") && World.Row("Bob", 4) == "Bob | 0 | 0 | 2");

            try
            {
                // A client with another version is refused, and the refusal reads InvalidPassword.
                Game.version = "0.20";
                Join(port, "Carl");
                Until(() => World.Shows("[label] Failed to connect: InvalidPassword"));
                Assert.True(World.Shows("[button] Join"));
            }
            finally
            {
                // Restores the version the other tests expect, including the registered host name.
                Game.version = "0.21";
            }
        }
    }
}
