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

	// Starts the game and types the commands; returns what it printed, in which no exception may stand. A step
	// that is an Action<Func<string, Type>> runs between two commands, given the game's types by name.
	public string Play(params object[] steps) {
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
		var context = new GameContext();
		try {
			Assembly host = context.LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			var output = new StringWriter();
			host.GetType("Program").GetMethod("Run").Invoke(null, new object[] { new Script(steps, context), output });
			Assert.DoesNotContain("Exception:", output.ToString());
			return output.ToString();
		} finally {
			context.Unload();
		}
	}

	// The active object of that name, found as the game finds it (GameObject.Find), given the game's types by name.
	public static dynamic Find(Func<string, Type> type, string name) {
		return type("UnityEngine.GameObject").GetMethod("Find").Invoke(null, new object[] { name });
	}

	// The saved PlayerPrefs, one "key<TAB>type<TAB>value" a line; set before a start, they are what it finds.
	public string Prefs {
		get { return File.Exists(prefsFile) ? File.ReadAllText(prefsFile) : ""; }
		set { File.WriteAllText(prefsFile, value); }
	}

	public void Dispose() {
		File.Delete(prefsFile);
	}

	sealed class Script : TextReader {
		readonly Queue<object> steps;
		readonly GameContext context;

		public Script(object[] steps, GameContext context) {
			this.steps = new Queue<object>(steps);
			this.context = context;
		}

		public override string ReadLine() {
			while (steps.Count > 0) {
				object step = steps.Dequeue();
				if (step is string command) {
					return command;
				}
				((Action<Func<string, Type>>)step)(context.Type);
			}
			return null;
		}
	}

	sealed class GameContext : AssemblyLoadContext {
		public Type Type(string name) {
			foreach (Assembly a in Assemblies) {
				Type t = a.GetType(name);
				if (t != null) {
					return t;
				}
			}
			return null;
		}

		static readonly HashSet<string> own = new HashSet<string> { "Host", "Game", "Stubs" };

		public GameContext() : base(true) { }

		protected override Assembly Load(AssemblyName name) {
			return own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}
}
