// The host's typed commands: wait S, show, tap PATH, type PATH TEXT, pause, resume.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class Shell
{
	/// <summary>Starts the program as the player does: a clean engine, the scenes registered, the splash loaded.</summary>
	public static Shell Start(Settings settings)
	{
		Engine.Reset();
		NewProcess();
		Scenes.Register(settings);
		Engine.LoadScene(Scenes.Splash);
		return new Shell();
	}

	/// <summary>
	/// What a new process starts with: every plain singleton of the game (a static instance_ of its
	/// own class) made anew, so that a start in the same process (a test) keeps nothing of the last.
	/// </summary>
	private static void NewProcess()
	{
		foreach (System.Type type in typeof(ClientDataManager).Assembly.GetTypes())
		{
			System.Reflection.FieldInfo field = type.GetField("instance_", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			if (field != null && field.FieldType == type && !typeof(UnityEngine.Object).IsAssignableFrom(type))
				field.SetValue(null, System.Activator.CreateInstance(type, true));
		}
	}

	/// <summary>Runs one command line and returns what it prints.</summary>
	public string Execute(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "":
				return string.Empty;
			case "wait":
				Engine.Run(float.Parse(arg, CultureInfo.InvariantCulture));
				return string.Empty;
			case "show":
				return Show();
			case "tap":
				return Tap(arg);
			case "type":
				return Type(arg);
			case "pause":
			case "resume":
				Engine.ApplicationPause(words[0] == "pause");
				return string.Empty;
			default:
				return "unknown command: " + words[0] + "\n";
		}
	}

	// The modal layer while show runs, for the objects it covers.
	private static GameObject shownBlocker_;

	private static string Show()
	{
		StringBuilder sb = new StringBuilder("scene: " + Application.loadedLevelName + "\n");
		shownBlocker_ = TopBlocker();
		foreach (GameObject go in Engine.AllObjects())
		{
			if (ReferenceEquals(go.transform.parent, null) && go.activeInHierarchy)
				Show(go, 0, sb);
		}
		return sb.ToString();
	}

	/// <summary>Writes the object if it or a child shows a widget or takes a tap; false if nothing was written.</summary>
	private static bool Show(GameObject go, int depth, StringBuilder sb)
	{
		StringBuilder line = new StringBuilder(new string(' ', depth * 2) + go.name);
		bool shown = Describe(go, line);
		StringBuilder children = new StringBuilder();
		for (int i = 0; i < go.transform.childCount; i++)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			if (child.activeInHierarchy)
				shown |= Show(child, depth + 1, children);
		}
		if (shown)
			sb.Append(line).Append('\n').Append(children);
		return shown;
	}

	private static bool Describe(GameObject go, StringBuilder line)
	{
		bool any = false;
		foreach (UIWidget w in go.GetComponents<UIWidget>())
		{
			if (w is UILabel)
				line.Append("  \"").Append(((UILabel)w).text).Append('"');
			else if (w is UISprite)
				line.Append("  sprite:").Append(((UISprite)w).spriteName);
			any = true;
		}
		foreach (UIInput input in go.GetComponents<UIInput>())
		{
			line.Append("  input:\"").Append(input.value).Append('"');
			any = true;
		}
		foreach (UIToggle t in go.GetComponents<UIToggle>())
			line.Append(t.value ? "  (on)" : "  (off)");
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
		{
			line.Append("  [disabled]");
			any = true;
		}
		else if (Tappable(go))
		{
			line.Append(shownBlocker_ != null && Depth(go) < Depth(shownBlocker_) ? "  [covered]" : "  [tap]");
			any = true;
		}
		return any;
	}

	private static bool Tappable(GameObject go)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb.enabled && mb.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null)
				return true;
		}
		return false;
	}

	/// <summary>Sets the value of the UIInput at PATH and submits it, as the phone's keyboard does.</summary>
	private static string Type(string arg)
	{
		string[] parts = arg.Split(new char[] { ' ' }, 2);
		GameObject go;
		string error = FindOne(parts[0], out go);
		if (error != null)
			return error;
		UIInput input = go.GetComponent<UIInput>();
		if (input == null)
			return "no input: " + parts[0] + "\n";
		input.value = parts.Length > 1 ? parts[1] : string.Empty;
		input.Submit();
		return string.Empty;
	}

	/// <summary>Sends OnClick to the one active object whose name or path ends with PATH, as NGUI does for a touch.</summary>
	private static string Tap(string path)
	{
		GameObject go;
		string error = FindOne(path, out go);
		if (error != null)
			return error;
		GameObject blocker = TopBlocker();
		if (blocker != null && Depth(go) < Depth(blocker))
			return "covered by " + Engine.PathOf(blocker) + "\n";
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return string.Empty;
	}

	/// <summary>
	/// NGUI hands a touch to the topmost collider under it: the active full-screen collider widget
	/// (a BoxCollider beside a UIWidget, as a modal layer holds) on the deepest panel takes a tap on
	/// an object whose own panel lies below that depth. Null when no such layer is up.
	/// </summary>
	private static GameObject TopBlocker()
	{
		GameObject top = null;
		int topDepth = int.MinValue;
		foreach (GameObject go in Engine.AllObjects())
		{
			BoxCollider box = go.GetComponent<BoxCollider>();
			if (box != null && box.enabled && !box.isTrigger && go.activeInHierarchy && go.GetComponent<UIWidget>() != null && Depth(go) > topDepth)
			{
				top = go;
				topDepth = Depth(go);
			}
		}
		return top;
	}

	/// <summary>The depth of the nearest panel at or above the object (0 for none).</summary>
	private static int Depth(GameObject go)
	{
		UIPanel panel = go.GetComponentInParent<UIPanel>();
		return panel != null ? panel.depth : 0;
	}

	/// <summary>
	/// The one active object whose path is PATH or ends with "/PATH" (PATH#N: the Nth of several, as
	/// the ambiguity message numbers them); otherwise a message.
	/// </summary>
	private static string FindOne(string path, out GameObject found)
	{
		int pick = 0;
		int hash = path.LastIndexOf('#');
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out pick))
			path = path.Substring(0, hash);
		List<GameObject> matches = new List<GameObject>();
		foreach (GameObject go in Engine.AllObjects())
		{
			string full = Engine.PathOf(go);
			if (go.activeInHierarchy && (full == path || full.EndsWith("/" + path)))
				matches.Add(go);
		}
		if (pick > 0)
			matches = pick <= matches.Count ? matches.GetRange(pick - 1, 1) : new List<GameObject>();
		found = matches.Count == 1 ? matches[0] : null;
		if (matches.Count == 0)
			return "no active object: " + path + "\n";
		if (matches.Count == 1)
			return null;
		StringBuilder sb = new StringBuilder("ambiguous: " + path + "\n");
		for (int i = 0; i < matches.Count; i++)
			sb.Append("  #").Append(i + 1).Append(' ').Append(Engine.PathOf(matches[i])).Append('\n');
		return sb.ToString();
	}
}
