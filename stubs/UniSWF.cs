// Stand-in for the uniSWF plug-in (pumpkin.*), which no registry serves: only the members that src/ calls.
// Symbols are built from the placeholder art under Resources/fla/ (one text file per .swf, see that file's
// head); the display list, timelines with Flash's frame labels, frame scripts, bubbling mouse events and
// tweens work for real, advanced by MovieClipOverlayCameraBehaviour once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using pumpkin.events;
using pumpkin.swf;

namespace pumpkin.geom { }
namespace pumpkin.text { }

namespace pumpkin.events
{
	public class CEvent
	{
		internal string type;
		public object currentTarget;

		public CEvent(string type) { this.type = type; }
	}

	public class MouseEvent : CEvent
	{
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string CLICK = "click";

		public MouseEvent(string type) : base(type) { }
	}
}

namespace pumpkin.swf
{
	public class MovieClipPlayer
	{
		public delegate void FrameCallback(CEvent e);
	}

	// one symbol of a placeholder .swf
	internal class Symbol
	{
		internal int frames;
		internal float width, height;
		internal string[] labels;
		internal List<(string name, string symbol, float x, float y)> children = new List<(string, string, float, float)>();

		static Dictionary<string, Dictionary<string, Symbol>> files = new Dictionary<string, Dictionary<string, Symbol>>();

		// "fla/peekaboo.swf:McLevel1" or, for a child, the file and the symbol apart
		internal static Symbol Get(string file, string name)
		{
			if (!files.TryGetValue(file, out var symbols)) files[file] = symbols = Read(Path.Combine(UnityEngine.Resources.root, file + ".txt"));
			return symbols.TryGetValue(name, out var s) ? s : throw new ArgumentException("no symbol " + name + " in " + file);
		}

		static Dictionary<string, Symbol> Read(string path)
		{
			var symbols = new Dictionary<string, Symbol>();
			Symbol s = null;
			foreach (string line in File.ReadAllLines(path))
			{
				if (line.Trim() == "" || line.StartsWith("#")) continue;
				string[] f = line.Trim().Split(' ', 5);
				if (line.StartsWith(" "))
				{
					s.children.Add((f[0], f[1], float.Parse(f[2], CultureInfo.InvariantCulture), float.Parse(f[3], CultureInfo.InvariantCulture)));
					continue;
				}
				symbols[f[0]] = s = new Symbol { frames = int.Parse(f[1]), width = float.Parse(f[2]), height = float.Parse(f[3]) };
				s.labels = new string[s.frames + 1];
				foreach (string label in f.Length > 4 ? f[4].Split(',') : new string[0])
					s.labels[int.Parse(label.Substring(label.LastIndexOf('@') + 1))] = label.Substring(0, label.LastIndexOf('@'));
			}
			return symbols;
		}
	}
}

namespace pumpkin.display
{
	public class DisplayObject
	{
		static int instances;
		internal static Vector2 pointer; // the mouse on the screen, set by the start program

		public string name = "instance" + ++instances;
		public float x, y, rotation, scaleX = 1, scaleY = 1, alpha = 1;
		public bool visible = true, mouseEnabled = true;
		public DisplayObjectContainer parent;
		internal float srcWidth;
		public float srcHeight;
		Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

		public float width => srcWidth * scaleX;
		public float height => srcHeight * scaleY;
		public float mouseX => ((parent == null ? pointer.x : parent.mouseX) - x) / scaleX;
		public float mouseY => ((parent == null ? pointer.y : parent.mouseY) - y) / scaleY;

		public void updateFrame(object o) { }

		public void addEventListener(string type, Action<CEvent> listener)
		{
			if (!listeners.ContainsKey(type)) listeners[type] = new List<Action<CEvent>>();
			listeners[type].Add(listener);
		}

		public void removeEventListener(string type, Action<CEvent> listener)
		{
			if (listeners.ContainsKey(type)) listeners[type].Remove(listener);
		}

		// on this object, then bubbling up its parents to the stage
		internal void dispatch(CEvent e)
		{
			for (DisplayObject o = this; o != null; o = o.parent)
			{
				e.currentTarget = o;
				if (o.listeners.TryGetValue(e.type, out var list))
					foreach (var listener in list.ToArray()) Engine.Try(() => listener(e));
			}
		}
	}

	public class DisplayObjectContainer : DisplayObject
	{
		List<DisplayObject> children = new List<DisplayObject>();

		public int numChildren => children.Count;

		public DisplayObject addChild(DisplayObject child) => addChildAt(child, child.parent == this ? numChildren - 1 : numChildren);

		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			child.parent?.removeChild(child);
			children.Insert(index, child);
			child.parent = this;
			return child;
		}

		public DisplayObject removeChild(DisplayObject child)
		{
			if (child.parent == this)
			{
				children.Remove(child);
				child.parent = null;
			}
			return child;
		}

		public DisplayObject removeChildAt(int index) => removeChild(children[index]);
		public DisplayObject getChildAt(int index) => children[index];
		public DisplayObject getChildByName(string name) => children.FirstOrDefault(c => c.name == name);
		public int getChildIndex(DisplayObject child) => children.IndexOf(child);

		public void setChildIndex(DisplayObject child, int index)
		{
			children.Remove(child);
			children.Insert(index, child);
		}

		internal IEnumerable<DisplayObject> all() => children.ToArray().SelectMany(c => c is DisplayObjectContainer d ? d.all().Prepend(c) : new[] { c });
	}

	public class Stage : DisplayObjectContainer { }

	public class MovieClip : DisplayObjectContainer
	{
		int frame = 1;
		bool playing = true;
		Symbol symbol;
		Dictionary<int, MovieClipPlayer.FrameCallback> scripts = new Dictionary<int, MovieClipPlayer.FrameCallback>();

		public MovieClip(string path) : this(path.Split(':')[0], path.Split(':')[1])
		{
			name = path.Split(':')[1];
		}

		MovieClip(string file, string symbolName)
		{
			symbol = Symbol.Get(file, symbolName);
			srcWidth = symbol.width;
			srcHeight = symbol.height;
			foreach (var c in symbol.children)
				addChild(new MovieClip(file, c.symbol) { name = c.name, x = c.x, y = c.y });
		}

		public int currentFrame => frame;
		public int totalFrames => symbol.frames;
		public bool isPlaying => playing;

		// Flash's rule: the label of this frame or of the nearest labelled frame before it
		public string currentLabel
		{
			get
			{
				for (int f = frame; f > 0; f--)
					if (symbol.labels[f] != null) return symbol.labels[f];
				return "";
			}
		}

		public void play() => playing = true;
		public void stop() => playing = false;
		public void gotoAndStop(int f) { frame = Math.Clamp(f, 1, totalFrames); playing = false; }
		public void gotoAndPlay(int f) { frame = Math.Clamp(f, 1, totalFrames); playing = true; }
		public void gotoAndStop(string label) => gotoAndStop(frameOf(label));
		public void gotoAndPlay(string label) => gotoAndPlay(frameOf(label));
		public void addFrameScript(int f, MovieClipPlayer.FrameCallback callback) => scripts[f] = callback;

		int frameOf(string label)
		{
			int f = Array.IndexOf(symbol.labels, label);
			return f > 0 ? f : throw new ArgumentException("no frame label " + label + " in " + name);
		}

		internal void advance()
		{
			if (!playing || totalFrames < 2) return;
			frame = frame % totalFrames + 1;
			if (scripts.TryGetValue(frame, out var script)) Engine.Try(() => script(new CEvent("enterFrame") { currentTarget = this }));
		}
	}

	public class MovieClipOverlayCameraBehaviour : MonoBehaviour
	{
		public Stage stage = new Stage { name = "stage" };

		/// <summary>
		/// Unlike the plug-in's overlay behaviour, which renders the stage over the camera, this
		/// Update draws nothing and only steps every clip's timeline and the running tweens.
		/// </summary>
		public void Update()
		{
			foreach (var mc in stage.all().OfType<MovieClip>().ToList()) mc.advance();
			pumpkin.tweener.Tweener.update(Time.deltaTime);
		}
	}
}

namespace pumpkin.tweener
{
	using pumpkin.display;

	public class TweenerObj
	{
		public delegate void Callback();

		internal DisplayObject target;
		internal float delay, time, elapsed;
		internal List<(System.Reflection.FieldInfo field, float to)> ends = new List<(System.Reflection.FieldInfo, float)>();
		internal float[] starts;
		Callback complete;

		public void OnComplete(Callback callback) => complete = callback;

		internal void step(float dt)
		{
			elapsed += dt;
			if (elapsed < delay) return;
			starts ??= ends.Select(e => (float)e.field.GetValue(target)).ToArray();
			float t = time > 0 ? Math.Min(1, (elapsed - delay) / time) : 1;
			for (int i = 0; i < ends.Count; i++) ends[i].field.SetValue(target, starts[i] + (ends[i].to - starts[i]) * t);
			if (t < 1) return;
			Tweener.tweens.Remove(this);
			if (complete != null) Engine.Try(() => complete());
		}
	}

	// moves a display object's x, y, scaleX, scaleY or alpha over "time" seconds after "delay" (easing plain)
	public static class Tweener
	{
		internal static List<TweenerObj> tweens = new List<TweenerObj>();

		public static TweenerObj addTween(DisplayObject target, Hashtable props)
		{
			var tween = new TweenerObj { target = target };
			foreach (DictionaryEntry p in props)
			{
				float value = Convert.ToSingle(p.Value is string ? 0 : p.Value);
				if ((string)p.Key == "time") tween.time = value;
				else if ((string)p.Key == "delay") tween.delay = value;
				else if (typeof(DisplayObject).GetField((string)p.Key) is { } field) tween.ends.Add((field, value));
			}
			tweens.Add(tween);
			return tween;
		}

		public static void removeTweens(DisplayObject target) => tweens.RemoveAll(t => t.target == target);

		internal static void update(float dt)
		{
			foreach (var tween in tweens.ToArray())
				if (tweens.Contains(tween)) tween.step(dt);
		}
	}
}
