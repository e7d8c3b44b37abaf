// The start: a console program doing the engine's part for the game in src/. It builds the scenes' objects
// (Scenes.cs), runs the frame loop and takes typed commands, one a line (Commands.cs); it prints the game's log.
using System;
using System.IO;
using UnityEngine;

public static class Program {
	public static int Main(string[] args) {
		return Run(Console.In, Console.Out);
	}

	// Runs the game from its start (half a second of play) until the commands end or the game quits; as the
	// player does when it closes, it then saves the PlayerPrefs.
	public static int Run(TextReader input, TextWriter output) {
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try {
			Engine.Reset();
			Scenes.Register();
			Engine.Boot();
			Commands.Wait(0.5f);
			string line;
			while (!Engine.quitRequested && (line = input.ReadLine()) != null) {
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) {
					continue;
				}
				Console.WriteLine("> " + line);
				if (!Commands.Do(line)) {
					break;
				}
			}
			PlayerPrefs.Save();
		} finally {
			Console.SetOut(console);
		}
		return 0;
	}
}
