using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    // Starts the game as a player does, in its own process with its own device, save folder and
    // stand-in server folder, types commands and returns all that it printed.
    public class Player
    {
        public readonly string Data, Server;
        public string Device = "device-a", FacebookUser;
        public bool Offline;

        public Player(string server = null)
        {
            string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Data = Path.Combine(root, "data");
            Server = server ?? Path.Combine(root, "server");
        }

        public string Play(params string[] commands)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            start.Environment["GAME_DATA_DIR"] = Data;
            start.Environment["GAME_SERVER_DIR"] = Server;
            start.Environment["GAME_DEVICE_ID"] = Device;
            start.Environment["GAME_OFFLINE"] = Offline ? "1" : "0";
            start.Environment["GAME_FACEBOOK_USER"] = FacebookUser ?? string.Empty;
            using Process p = Process.Start(start);
            p.StandardInput.Write(string.Join("\n", commands) + "\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.DoesNotContain("Exception:", output);
            return output;
        }

        // The stand-in server's record of this device's account.
        public JsonNode Account() => JsonNode.Parse(File.ReadAllText(Path.Combine(Server, "server.json"))).AsArray()
            .First(a => a["Devices"].AsArray().Any(d => (string)d == Device));
    }
}
