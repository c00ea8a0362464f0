// Stand-in for Unity's player, the start: it builds the scene that Main expects (a camera with the uniSWF
// overlay, SoundHub and Main) on a 1024x768 screen, runs the frame loop and reads typed commands, one a line:
// wait S, click PATH, press PATH, move DX DY, release, back, pause, show [PATH], quit (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;

static class Player
{
	static DisplayObject pressed;
	static bool paused;

	static void Main()
	{
		var camera = new GameObject("Main Camera");
		var stage = ((MovieClipOverlayCameraBehaviour)camera.AddComponent(typeof(MovieClipOverlayCameraBehaviour))).stage;
		AddSoundHub(camera);
		camera.AddComponent(typeof(global::Main));
		Engine.Frame();
		string line;
		while (!Application.quitting && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			if (Console.IsInputRedirected) Console.WriteLine("> " + line);
			Engine.Try(() => Run(stage, line.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
		}
		PlayerPrefs.Save(); // as Unity does on quit
	}

	// SoundHub's inspector values in the scene
	internal static SoundHub AddSoundHub(GameObject go) => (SoundHub)go.AddComponent(typeof(SoundHub), c =>
	{
		((SoundHub)c).soundCategories = Directory.GetDirectories(Path.Combine(Resources.root, "sounds")).Select(Path.GetFileName).Where(d => d != "music").OrderBy(d => d).ToArray();
		((SoundHub)c).numOfAudioSources = 8;
	});

	static void Run(Stage stage, string[] a)
	{
		DisplayObject target = null;
		if (a.Length > 1 && a[0] is "click" or "press" or "show" && (target = Find(stage, a[1])) == null)
		{
			Console.WriteLine("not found: " + a[1]);
			return;
		}
		switch (a.FirstOrDefault())
		{
			case "wait":
				// The wait command turns seconds into a fixed 30 frames per second, so 0.5 runs 15
				// frames back to back, unlike Unity, whose frames follow the real clock at a rate
				// that is not fixed.
				for (int n = (int)Math.Round(float.Parse(a[1], CultureInfo.InvariantCulture) * 30); n > 0 && !Application.quitting; n--) Engine.Frame();
				return;
			case "click":
				PointAt(target);
				target.dispatch(new MouseEvent(MouseEvent.MOUSE_DOWN));
				target.dispatch(new MouseEvent(MouseEvent.MOUSE_UP));
				target.dispatch(new MouseEvent(MouseEvent.CLICK));
				break;
			case "press":
				PointAt(pressed = target);
				target.dispatch(new MouseEvent(MouseEvent.MOUSE_DOWN));
				break;
			case "move":
				DisplayObject.pointer = new Vector2(DisplayObject.pointer.x + float.Parse(a[1], CultureInfo.InvariantCulture), DisplayObject.pointer.y + float.Parse(a[2], CultureInfo.InvariantCulture));
				break;
			case "release":
				pressed?.dispatch(new MouseEvent(MouseEvent.MOUSE_UP));
				pressed?.dispatch(new MouseEvent(MouseEvent.CLICK));
				pressed = null;
				break;
			case "back":
				// Holding Escape for one frame plays the part of the Android back button, which
				// Unity reports as KeyCode.Escape.
				Input.held.Add(KeyCode.Escape);
				Engine.Frame();
				Input.held.Clear();
				return;
			case "pause":
				paused = !paused;
				Console.WriteLine(paused ? "paused" : "resumed");
				Engine.Send("OnApplicationPause");
				break;
			case "show":
				Show(target ?? stage, "");
				return;
			default:
				Console.WriteLine("commands: wait S, click PATH, press PATH, move DX DY, release, back, pause, show [PATH], quit");
				return;
		}
		Engine.Frame();
	}

	// each name found depth-first below the one before
	static DisplayObject Find(DisplayObjectContainer from, string path)
	{
		DisplayObject found = from;
		foreach (string name in path.Split('/'))
			found = (found as DisplayObjectContainer)?.all().FirstOrDefault(d => d.name == name);
		return found;
	}

	static void PointAt(DisplayObject o)
	{
		float x = o.x, y = o.y;
		for (var p = o.parent; p != null; p = p.parent)
		{
			x = p.x + x * p.scaleX;
			y = p.y + y * p.scaleY;
		}
		DisplayObject.pointer = new Vector2(x, y);
	}

	static void Show(DisplayObject o, string indent)
	{
		string timeline = o is MovieClip mc ? " " + mc.currentFrame + "/" + mc.totalFrames + (mc.currentLabel != "" ? " " + mc.currentLabel : "") + (mc.isPlaying ? " playing" : "") : "";
		Console.WriteLine(indent + o.name + timeline + " x=" + Math.Round(o.x, 1) + " y=" + Math.Round(o.y, 1) + (o.visible ? "" : " hidden"));
		if (o is DisplayObjectContainer c)
			for (int i = 0; i < c.numChildren; i++) Show(c.getChildAt(i), indent + "  ");
	}
}
