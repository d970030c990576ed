using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Tests
{
    // Runs the start as a user does: a separate process (fresh engine state) in its own data folder
    // with a fixed seed; the commands are typed on its standard input and its output is returned.
    public sealed class Game
    {
        public string Data { get; } = Directory.CreateTempSubdirectory("snowball-").FullName;

        public string Run(params string[] commands)
        {
            var psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false,
            };
            foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Play.dll"), "--data", Data, "--seed", "1" })
                psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            var output = p.StandardOutput.ReadToEndAsync();
            var errors = p.StandardError.ReadToEndAsync();
            foreach (var c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            if (!p.WaitForExit(120000)) p.Kill();
            return output.Result + errors.Result;
        }

        // A save file of the game, as JSON.
        public JsonObject Save(string store) =>
            JsonNode.Parse(File.ReadAllText(Path.Combine(Data, store + ".json"))).AsObject();

        // Writes a save file before a start, as an earlier play would have left it.
        public void Preset(string store, string json) => File.WriteAllText(Path.Combine(Data, store + ".json"), json);

        // The printed lines.
        public static string[] Lines(string output) => output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
    }
}
