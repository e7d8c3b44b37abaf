// Runs the game through host's start, as the program does, in a load context of its own, so that each run
// begins with the game's static state fresh. The output is what the program prints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable {
	readonly string prefsFile = Path.GetTempFileName();

	public GameRun() {
		File.Delete(prefsFile);
	}

	// Starts the game and types the commands; returns what it printed, in which no exception may stand.
	public string Play(params string[] commands) {
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
		var context = new GameContext();
		try {
			Assembly host = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			var output = new StringWriter();
			host.GetType("Program").GetMethod("Run").Invoke(null, new object[] { new StringReader(string.Join("\n", commands)), output });
			Assert.DoesNotContain("Exception:", output.ToString());
			return output.ToString();
		} finally {
			context.Unload();
		}
	}

	public string Prefs { get { return File.Exists(prefsFile) ? File.ReadAllText(prefsFile) : ""; } }

	public void Dispose() {
		File.Delete(prefsFile);
	}

	sealed class GameContext : AssemblyLoadContext {
		static readonly HashSet<string> own = new HashSet<string> { "Host", "Game", "Stubs" };

		public GameContext() : base(true) { }

		protected override Assembly Load(AssemblyName name) {
			return own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}
}
