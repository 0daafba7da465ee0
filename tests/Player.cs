using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    // A device on which the game starts as a player starts it: each Start is a fresh run of the
    // host, in its own load context (fresh static state), with this device's id, save folder and
    // settings, on a stand-in server folder that devices may share.
    public class Player
    {
        public readonly string Data, Server;
        public string Device = "device-a", FacebookUser;
        public bool Offline;
        AssemblyLoadContext run;

        public Player(string server = null)
        {
            string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Data = Path.Combine(root, "data");
            Server = server ?? Path.Combine(root, "server");
        }

        class Run : AssemblyLoadContext
        {
            public Run() : base(isCollectible: true) { }
            protected override Assembly Load(AssemblyName name)
            {
                string file = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return name.Name != "Tests" && File.Exists(file) ? LoadFromAssemblyPath(file) : null;
            }
        }

        object Call(string method, params object[] args)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", Data);
            Environment.SetEnvironmentVariable("GAME_SERVER_DIR", Server);
            Environment.SetEnvironmentVariable("GAME_DEVICE_ID", Device);
            Environment.SetEnvironmentVariable("GAME_OFFLINE", Offline ? "1" : "0");
            Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", FacebookUser);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                using (run.EnterContextualReflection())
                    return run.LoadFromAssemblyName(new AssemblyName("Host")).GetType("Host.Program").GetMethod(method).Invoke(null, args);
            }
            finally
            {
                Console.SetOut(console);
                Assert.DoesNotContain("Exception:", output.ToString());
                Assert.DoesNotContain("Warning:", output.ToString());
                last = output.ToString();
            }
        }

        string last;

        // Starts the game: loading, login and the menu. Returns what it printed.
        public string Start()
        {
            run = new Run();
            Call("Start");
            return last;
        }

        // Types commands; returns what they and the frames they ran printed.
        public string Do(params string[] commands)
        {
            string all = string.Empty;
            foreach (string c in commands) all += (string)Call("Run", c) + last;
            return all;
        }

        // Sets a static field of a stand-in in this run, as a test's own call.
        public void Set(string type, string field, object value)
        {
            Type t = run.Assemblies.Select(a => a.GetType(type)).First(x => x != null);
            FieldInfo f = t.GetField(field);
            f.SetValue(null, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, (string)value) : value);
        }

        // The stand-in server's record of this device's account.
        public JsonNode Account() => Mine(JsonNode.Parse(File.ReadAllText(Path.Combine(Server, "server.json"))).AsArray());

        JsonNode Mine(JsonArray all) => all.First(a => a["Devices"].AsArray().Any(d => (string)d == Device));

        // Changes this device's account on the stand-in server, as other players or earlier play would.
        public void Edit(Action<JsonObject> change)
        {
            string file = Path.Combine(Server, "server.json");
            JsonArray all = JsonNode.Parse(File.ReadAllText(file)).AsArray();
            change(Mine(all).AsObject());
            File.WriteAllText(file, all.ToJsonString());
        }

        // A save on the server, as an upload leaves it: encyclopedia and level entries.
        public void ServerSave(string blocks, string hammers, string levels) =>
            Edit(a => a["Data"]["SAVEDATA"] = "{\"BLOCKPEDIADATA\":{" + blocks + "},\"HAMMERPEDIADATA\":{" + hammers + "},\"PROLOGUEDATA\":{" + levels + "}}");

        // A device whose save, as the login loads it from the server, holds these levels' stars.
        public static Player WithLevels(string levels)
        {
            Player player = new Player();
            player.Start();
            player.ServerSave("", "", levels);
            player.Start();
            return player;
        }

        public static string Show(string output, string path) =>
            output.Split('\n').LastOrDefault(l => l.Contains(path + " ") || l.EndsWith(path)) ?? string.Empty;
    }
}
