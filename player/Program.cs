// The start: does the engine's part for the game. It builds the scenes, runs a frame for each
// typed command (or frames in real time for `wait`) and prints what is on the screen.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double lastFrame;
	const int swipeFrames = 6;

	public static int Main(string[] args) {
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--prefs") { PlayerPrefs.FilePath = args[i + 1]; }
		}
		bool quit = false;
		Application.Quitting += () => quit = true;
		Scenes.Register();
		Engine.LoadScene(0);
		frame();
		string line;
		while (!quit && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line == "quit") { break; }
			if (line.Length > 0) {
				try { Console.WriteLine(Run(line)); } catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			}
		}
		return 0;
	}

	// A frame as long as the real time since the last one, and at least `length` seconds.
	static void frame(double length = 0) {
		while (clock.Elapsed.TotalSeconds < lastFrame + length) { Thread.Sleep(1); }
		double now = clock.Elapsed.TotalSeconds;
		Engine.RunFrame((float)(now - lastFrame));
		lastFrame = now;
	}

	// Applies one command's input and runs its frame(s); returns what it prints.
	public static string Run(string line) {
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
		switch (cmd) {
			case "tap":
				var target = Find(arg);
				if (target == null) { return "no tappable object " + arg; }
				Engine.Tap(target);
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				break;
			case "type":
				foreach (char c in arg.ToUpperInvariant()) {
					if (char.IsLetter(c)) { Input.PressKey(KeyCode.A + (c - 'A')); }
					else if (char.IsDigit(c)) { Input.PressKey(KeyCode.Alpha0 + (c - '0')); }
					frame();
				}
				return "typed " + arg;
			case "field":
				int fsp = arg.IndexOf(' ');
				string name = fsp < 0 ? arg : arg.Substring(0, fsp);
				InputField field = null;
				foreach (var go in Engine.FindAll(name)) { if (go.activeInHierarchy && go.GetComponent<InputField>() != null) { field = go.GetComponent<InputField>(); } }
				if (field == null) { return "no input field " + name; }
				field.EndEdit(fsp < 0 ? string.Empty : arg.Substring(fsp + 1));
				break;
			case "keyboard":
			case "keyboard-cancel":
				if (TouchScreenKeyboard.Current == null) { return "no keyboard is open"; }
				if (cmd == "keyboard") { TouchScreenKeyboard.Current.Finish(arg); } else { TouchScreenKeyboard.Current.Cancel(); }
				break;
			case "mouse":
				var xy = arg.Split(' ');
				var to = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f);
				if (!Input.GetMouseButton(0)) {
					Input.mousePosition = to;
					break;
				}
				// A held move is a finger's swipe: it rests until now, then moves over a tenth of a
				// second of a phone's frames, so its length is the same however fast commands come.
				frame();
				var from = Input.mousePosition;
				for (int i = 1; i <= swipeFrames; i++) {
					Input.mousePosition = Vector3.Lerp(from, to, (float)i / swipeFrames);
					frame(1.0 / 60);
				}
				return "swiped";
			case "press":
			case "release":
				Input.SetMouseButton(cmd == "press");
				break;
			case "wait":
				double end = clock.Elapsed.TotalSeconds + double.Parse(arg, CultureInfo.InvariantCulture);
				while (clock.Elapsed.TotalSeconds < end) {
					Thread.Sleep(30);
					frame();
				}
				return "waited " + arg;
			case "screen":
				return Screen();
			default:
				return "unknown command " + cmd;
		}
		frame();
		return "ok";
	}

	// The newest active object with that name (or PARENT/NAME) whose collider is enabled.
	public static GameObject Find(string path) {
		GameObject found = null;
		foreach (var go in Engine.FindAll(path)) {
			if (Engine.Tappable(go)) { found = go; }
		}
		return found;
	}

	// Every visible object, by the camera that sees it: path, position in pixels, text.
	public static string Screen() {
		var sb = new StringBuilder();
		foreach (var cam in Camera.allCameras) {
			foreach (var go in Engine.Objects) {
				if (!go.activeInHierarchy) { continue; }
				var rend = go.GetComponent<Renderer>();
				var uiText = go.GetComponent<Text>();
				var field = go.GetComponent<InputField>();
				var mesh = go.GetComponent<TextMesh>();
				if ((rend == null || !rend.enabled) && uiText == null && field == null) { continue; }
				var scale = go.transform.lossyScale;
				if (Mathf.Abs(scale.x) < .001f || Mathf.Abs(scale.y) < .001f) { continue; }
				var p = cam.WorldToScreenPoint(go.transform.position);
				if (p.x < 0 || p.y < 0 || p.x > UnityEngine.Screen.width || p.y > UnityEngine.Screen.height) { continue; }
				string text = field != null ? field.text : uiText != null ? uiText.text : mesh != null ? mesh.text : null;
				if (field == null && mesh != null && string.IsNullOrEmpty(text)) { continue; }
				sb.Append(path(go.transform)).Append(" (").Append((int)p.x).Append(", ").Append((int)p.y).Append(')');
				if (text != null) { sb.Append(" \"").Append(text.Replace("\r\n", "|").Replace("\n", "|")).Append('"'); }
				sb.Append('\n');
			}
		}
		return sb.ToString().TrimEnd();
	}

	static string path(Transform t) {
		string name = t.name.Replace("(Clone)", string.Empty);
		return t.parent == null ? name : path(t.parent) + "/" + name;
	}
}
