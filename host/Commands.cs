// The typed commands of the start: what a player's taps, presses, keys and tilts would be (sent as NGUI's
// UICamera and Unity's input send them), the physics engine's reports, waiting, and looks at labels, bars, objects and
// prefs; the immediate-mode GUI's buttons by their text, and the road builder's editor part.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Commands {
	// Seconds of play after each command, so that what it started shows.
	public static float settle = 1f;

	public static bool Do(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		GameObject target = w.Length > 1 && !new[] { "wait", "tilt", "key", "tap", "gui", "road" }.Contains(w[0])
			? Named(w[0] == "look" ? line.Substring(5).Trim() : w[1]) : null;
		switch (w[0]) {
		case "click":
			target?.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			break;
		case "press":
			target?.SendMessage("OnPress", w[2] == "on", SendMessageOptions.DontRequireReceiver);
			break;
		case "key":
			Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
			break;
		case "tilt":
			Input.acceleration = new Vector3(Number(w[1]), 0f, 0f);
			break;
		case "tap":
			Input.Tap(new Vector3(Number(w[1]), Number(w[2]), 0f));
			break;
		case "gui":
			if (w.Length == 1) {
				foreach (string text in Engine.gui.Distinct()) {
					Console.WriteLine("  " + text.Replace("\n", " | "));
				}
				return true;
			}
			Engine.guiPress = line.Substring(4).Trim();
			break;
		case "road":
			Road(w.Skip(1).Select(Number).ToArray());
			return true;
		case "trigger":
			GameObject other = Named(w[2]);
			if (target != null && other != null) {
				Engine.ReportTrigger(target.GetComponent<Collider>(), other.GetComponentInChildren<Collider>());
			}
			break;
		case "collide":
			GameObject hit = Named(w[2]);
			if (target != null && hit != null) {
				Engine.ReportCollision(target.GetComponentInChildren<Collider>(), hit.GetComponentInChildren<Collider>(), new Vector3(0f, 0f, Number(w[3])));
			}
			break;
		case "ground":
			foreach (WheelCollider wheel in target?.GetComponentsInChildren<WheelCollider>() ?? new WheelCollider[0]) {
				wheel.grounded = w[2] == "on";
			}
			break;
		case "wait":
			Wait(Number(w[1]));
			return true;
		case "labels":
			foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>()) {
				if (label.enabled && !string.IsNullOrEmpty(label.text)) {
					Color c = label.color;
					string colour = c == Color.white ? "" : string.Format(" [{0:X2}{1:X2}{2:X2}]", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255));
					Console.WriteLine("  " + label.name + ": " + label.text.Replace("\n", " | ") + colour);
				}
			}
			foreach (UIProgressBar bar in UnityEngine.Object.FindObjectsOfType<UIProgressBar>()) {
				Console.WriteLine("  " + bar.name + ": " + bar.value.ToString("0.00", CultureInfo.InvariantCulture));
			}
			return true;
		case "look":
			if (target != null) {
				foreach (Transform child in target.transform) {
					if (child.gameObject.activeSelf) {
						UITexture picture = child.GetComponent<UITexture>();
						Console.WriteLine("  " + child.name + (picture != null && picture.mainTexture != null ? ": " + picture.mainTexture.name : ""));
					}
				}
			}
			return true;
		case "prefs":
			foreach (var pair in PlayerPrefs.All) {
				Console.WriteLine("  " + pair.Key + " = " + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
			}
			return true;
		case "quit":
			return false;
		default:
			Console.WriteLine("Unknown command: " + w[0]);
			return true;
		}
		Wait(settle);
		return true;
	}

	// What the editor does for the road builder: an MCRoad on a new object from the first point to the second
	// (from the last road's end when one point is given: a linked section), Reset when it is added, updateAll
	// as a field changes; then each road's meshes with their vertex and triangle counts.
	static BralaRa.MCRoad lastRoad;

	static void Road(float[] p) {
		if (p.Length == 3 && lastRoad == null) {
			Console.WriteLine("No road to link a section to");
			return;
		}
		var road = new GameObject("road").AddComponent<BralaRa.MCRoad>();
		if (p.Length == 3) {
			road.lastRoad = lastRoad;
			lastRoad.nextRoad = road;
			road.worldStartPos = lastRoad.worldEndPos;
		} else {
			road.worldStartPos = new Vector3(p[0], p[1], p[2]);
		}
		road.worldEndPos = new Vector3(p[p.Length - 3], p[p.Length - 2], p[p.Length - 1]);
		road.SendMessage("Reset", SendMessageOptions.RequireReceiver);
		road.updateAll();
		if (road.lastRoad != null) {
			road.updateIDs();
		}
		lastRoad = road;
		while (road.lastRoad != null) {
			road = road.lastRoad;
		}
		for (BralaRa.MCRoad r = road; r != null; r = r.nextRoad) {
			foreach (MeshFilter filter in r.GetComponentsInChildren<MeshFilter>()) {
				Console.WriteLine("  " + r.name + ": " + filter.sharedMesh.name + " " + filter.sharedMesh.vertices.Length + " vertices, "
					+ filter.sharedMesh.triangles.Length / 3 + " triangles");
			}
		}
	}

	// Runs the frames of that many seconds of play.
	public static void Wait(float seconds) {
		int frames = (int)Math.Round(seconds / Engine.frameTime);
		for (int i = 0; i < frames && !Engine.quitRequested; i++) {
			Engine.Step();
		}
	}

	// The active object of that name; where several are active, the one in the menu on top.
	static GameObject Named(string name) {
		List<GameObject> found = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.name == name).ToList();
		if (found.Count == 0) {
			Console.WriteLine("No active object named " + name);
			return null;
		}
		LandenexMenu menu = LandenexManager.self != null ? LandenexManager.self.currentMenu : null;
		return found.FirstOrDefault(go => menu != null && go.GetComponentInParent<LandenexMenu>() == menu) ?? found[0];
	}

	static float Number(string text) {
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
