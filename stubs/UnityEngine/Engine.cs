// Not Unity's API: the small host-facing side of the engine stand-in. It keeps the live objects,
// runs frames in Unity's order on virtual time, delivers messages by name, and loads the scenes
// that the host registered by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Unscaled seconds one frame adds to the clock.</summary>
		public const float FrameStep = 1f / 30f;

		private class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float repeat;
		}

		private class PendingLoad
		{
			public string scene;
			public bool additive;
			public AsyncOperation op;
		}

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Invocation> invokes = new List<Invocation>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly List<PendingLoad> loads = new List<PendingLoad>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<string> sceneOrder = new List<string>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static int suspended;

		/// <summary>Every scene loaded since the last Reset, in order.</summary>
		public static readonly List<string> LoadedScenes = new List<string>();

		/// <summary>Set once the game calls Application.Quit; the host ends then.</summary>
		public static bool QuitRequested;

		/// <summary>Every error and exception logged since the last Reset.</summary>
		public static readonly List<string> Errors = new List<string>();

		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name))
				sceneOrder.Add(name);
			scenes[name] = build;
		}

		internal static string SceneName(int index)
		{
			return index < sceneOrder.Count ? sceneOrder[index] : string.Empty;
		}

		/// <summary>Destroys every object and sets the clock back to zero.</summary>
		public static void Reset()
		{
			foreach (GameObject go in AllObjects())
			{
				if (ReferenceEquals(go.transform.parent, null))
					DestroyNow(go);
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			loads.Clear();
			LoadedScenes.Clear();
			Errors.Clear();
			suspended = 0;
			QuitRequested = false;
			Time.Reset();
			Random.Reset();
		}

		/// <summary>Loads a registered scene at once, as the player does with the first scene.</summary>
		public static void LoadScene(string name)
		{
			Load(new PendingLoad { scene = name, op = new AsyncOperation() });
		}

		/// <summary>Runs frames until the given seconds of unscaled time have passed.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameStep - 0.001f);
			for (int i = 0; i < frames; i++)
				Step();
		}

		/// <summary>Runs one frame: Start, Invoke, Update, coroutines, LateUpdate, end of frame, destruction, scene loads.</summary>
		public static void Step()
		{
			WWW.WaitForReplies();
			// Every frame adds the fixed FrameStep to the clock, where Unity's frame time follows
			// the real time passed.
			Time.Advance(FrameStep);
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.started && mb.onEnabled && !mb.destroyed)
				{
					mb.started = true;
					IEnumerator routine = Call(mb, "Start", null) as IEnumerator;
					if (routine != null)
						StartCoroutine(mb, routine, null);
				}
			}
			RunInvokes();
			// FixedUpdate runs once a frame here; Unity runs it once per fixed time step, which
			// may be zero or more times a frame.
			Broadcast("FixedUpdate");
			Physics.UpdateTriggers();
			Broadcast("Update");
			ResumeCoroutines(false);
			Broadcast("LateUpdate");
			ResumeCoroutines(true);
			RunDestroyQueue();
			// Every requested load, async ones included, finishes at the end of this frame, so
			// isDone turns true after one Step; Unity spreads an async load over later frames.
			while (loads.Count > 0)
			{
				PendingLoad load = loads[0];
				loads.RemoveAt(0);
				Load(load);
			}
		}

		/// <summary>Delivers OnApplicationPause to every active script, as the phone does when the game is left and resumed.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.onEnabled && !mb.destroyed)
					Call(mb, "OnApplicationPause", paused);
			}
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			return objects.ToArray();
		}

		/// <summary>The object's path from its root, names joined by '/'.</summary>
		public static string PathOf(GameObject go)
		{
			Transform parent = go.transform.parent;
			return ReferenceEquals(parent, null) ? go.name : PathOf(parent.gameObject) + "/" + go.name;
		}

		internal static void RequestLoad(string scene, bool additive, AsyncOperation op)
		{
			loads.Add(new PendingLoad { scene = scene, additive = additive, op = op });
		}

		private static void Load(PendingLoad load)
		{
			Action build;
			if (!scenes.TryGetValue(load.scene, out build))
			{
				Debug.LogError("Level '" + load.scene + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!load.additive)
			{
				foreach (GameObject go in AllObjects())
				{
					if (ReferenceEquals(go.transform.parent, null) && !go.keepOnLoad && !go.destroyed)
						DestroyNow(go);
				}
				Application.loadedLevelName = load.scene;
			}
			List<GameObject> before = new List<GameObject>(objects);
			Suspend();
			try
			{
				build();
			}
			finally
			{
				Resume();
			}
			LoadedScenes.Add(load.scene);
			foreach (GameObject go in AllObjects())
			{
				if (!before.Contains(go) && ReferenceEquals(go.transform.parent, null))
					Activate(go);
			}
			load.op.m_IsDone = true;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		/// <summary>Takes a loaded tree out of the scene: an asset gets no frames or messages until Instantiate copies it.</summary>
		internal static void MakeAsset(GameObject go)
		{
			objects.Remove(go);
			foreach (Component c in go.components)
			{
				if (c is MonoBehaviour)
					behaviours.Remove((MonoBehaviour)c);
			}
			foreach (Transform child in go.transform.children)
				MakeAsset(child.gameObject);
		}

		internal static void Suspend()
		{
			suspended++;
		}

		internal static void Resume()
		{
			suspended--;
		}

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
				return;
			behaviours.Add(mb);
			if (suspended == 0 && c.gameObject.activeInHierarchy)
				Wake(mb);
		}

		private static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnabled = true;
				Call(mb, "OnEnable", null);
			}
		}

		/// <summary>Awake and OnEnable for the scripts of an object that has become active, and of its children.</summary>
		internal static void Activate(GameObject go)
		{
			if (suspended > 0)
				return;
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeInHierarchy)
					return;
				if (c is MonoBehaviour && !c.destroyed)
					Wake((MonoBehaviour)c);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (go.activeInHierarchy && child.gameObject.activeSelf)
					Activate(child.gameObject);
			}
		}

		/// <summary>OnDisable for the scripts of an object that has become inactive; their coroutines stop.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null)
					continue;
				StopCoroutines(mb, co => true);
				if (mb.onEnabled)
				{
					mb.onEnabled = false;
					Call(mb, "OnDisable", null);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				Deactivate(child.gameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || suspended > 0 || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabled)
				Wake(mb);
			else if (mb.onEnabled)
			{
				mb.onEnabled = false;
				Call(mb, "OnDisable", null);
			}
		}

		internal static void QueueDestroy(Object obj, float at)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
		}

		private static void RunDestroyQueue()
		{
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
			{
				if (entry.Value > Time.time)
					continue;
				destroyQueue.Remove(entry);
				if (!entry.Key.destroyed)
					DestroyNow(entry.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyComponent(c);
				Transform parent = go.transform.parent;
				if (!ReferenceEquals(parent, null))
					parent.children.Remove(go.transform);
				objects.Remove(go);
				go.destroyed = true;
			}
			else if (obj is Component)
			{
				DestroyComponent((Component)obj);
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, co => true);
				invokes.RemoveAll(i => i.owner == mb);
				if (mb.onEnabled)
				{
					mb.onEnabled = false;
					Call(mb, "OnDisable", null);
				}
				if (mb.awoken)
					Call(mb, "OnDestroy", null);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.onEnabled && mb.started && !mb.destroyed)
					Call(mb, message, null);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner == owner && match(co))
				{
					co.done = true;
					coroutines.Remove(co);
				}
			}
		}

		private static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || co.done)
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			object current = co.routine.Current;
			if (current is IEnumerator)
				current = StartCoroutine(co.owner, (IEnumerator)current, null);
			if (current is WaitForSeconds)
				co.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
			co.waitFor = current;
			co.yieldFrame = Time.frameCount;
		}

		private static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || !Ready(co, endOfFrame))
					continue;
				Advance(co);
			}
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object wait = co.waitFor;
			if (wait is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame || co.yieldFrame >= Time.frameCount)
				return false;
			if (wait is WaitForSeconds)
				return Time.time >= co.resumeAt - 0.0001f;
			if (wait is Coroutine)
				return ((Coroutine)wait).done;
			if (wait is AsyncOperation)
				return ((AsyncOperation)wait).isDone;
			if (wait is WWW)
				return ((WWW)wait).isDone;
			return true;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(i => i.owner == owner && i.method == method);
		}

		private static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.at > Time.time + 0.0001f || !invokes.Contains(inv))
					continue;
				if (inv.repeat >= 0f)
					inv.at += Math.Max(inv.repeat, FrameStep);
				else
					invokes.Remove(inv);
				if (inv.owner.gameObject.activeInHierarchy)
					Call(inv.owner, inv.method, null);
			}
		}

		// ---- messages ----

		/// <summary>Calls the named method on every script of the object; false if none has it.</summary>
		internal static bool Send(GameObject go, string method, object arg)
		{
			bool found = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed && FindMethod(c.GetType(), method) != null)
				{
					found = true;
					Call(c, method, arg);
				}
			}
			return found;
		}

		/// <summary>Calls a method by name (private ones too); an exception is logged, as Unity does.</summary>
		internal static object Call(object target, string method, object arg)
		{
			MethodInfo m = FindMethod(target.GetType(), method);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}
	}
}
