// Stand-in for the game engine (UnityEngine): lifecycle messages, frame loop, coroutines, Destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_Frame;
		internal int m_Eof;
		internal double m_Until;
		internal bool m_Done;

		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress is only 0 or 1 here. In Unity, progress rises while the scene loads and stops
		/// at 0.9 until activation.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
	}

	// The MonoBehaviour messages of one type, found by name at any visibility.
	internal sealed class Messages
	{
		static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
		/// <summary>
		/// No FixedUpdate, OnTrigger or OnCollision messages are looked up in this stub, so those
		/// methods are never called. Unity calls FixedUpdate at the fixed timestep and calls the
		/// physics messages on contacts.
		/// </summary>
		public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;

		public static Messages Get(Type t)
		{
			Messages m;
			if (s_Cache.TryGetValue(t, out m)) return m;
			m = new Messages();
			m.Awake = Find(t, "Awake");
			m.OnEnable = Find(t, "OnEnable");
			m.Start = Find(t, "Start");
			m.Update = Find(t, "Update");
			m.LateUpdate = Find(t, "LateUpdate");
			m.OnGUI = Find(t, "OnGUI");
			m.OnDisable = Find(t, "OnDisable");
			m.OnDestroy = Find(t, "OnDestroy");
			m.OnApplicationQuit = Find(t, "OnApplicationQuit");
			s_Cache[t] = m;
			return m;
		}

		static MethodInfo Find(Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (mi != null) return mi;
			}
			return null;
		}
	}

	internal static class EngineLoop
	{
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> StartQueue = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> Pending = new List<MonoBehaviour>();
		internal static List<Coroutine> Coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, double>> DestroyQueue = new List<KeyValuePair<Object, double>>();
		internal static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static string PendingScene;
		internal static List<AsyncOperation> PendingOps = new List<AsyncOperation>();
		internal static int Defer;
		static int s_EofCount;
		static readonly Dictionary<string, int> s_Logged = new Dictionary<string, int>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Named = new Dictionary<(Type, string), MethodInfo[]>();

		internal static void LogError(string msg) { Console.Error.WriteLine(msg); }

		// Like the engine's console: an exception in a message is logged and the frame goes on (the same one thrice at most).
		internal static void LogException(Exception ex)
		{
			if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
			string trace = ex.StackTrace ?? "";
			int nl = trace.IndexOf('\n');
			string key = ex.GetType().Name + ex.Message + (nl < 0 ? trace : trace.Substring(0, nl));
			int n;
			s_Logged.TryGetValue(key, out n);
			s_Logged[key] = ++n;
			if (n <= 3) Console.Error.WriteLine(ex.ToString());
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			if (m == null) return null;
			try
			{
				object r = m.Invoke(mb, args);
				if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartCoroutine(mb, e);
				return r;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}

		// ---- objects and lifecycle ----

		internal static void Attach(GameObject go, Component c)
		{
			Version++;
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			mb.m_Msg = Messages.Get(mb.GetType());
			if (go.m_Asset) return;
			Behaviours.Add(mb);
			if (go.activeInHierarchy) Wake(mb);
		}

		// Awake once (then queued for Start), OnEnable when enabled; held back while a scene or a copy is being built.
		internal static void Wake(MonoBehaviour mb)
		{
			if (Defer > 0) { Pending.Add(mb); return; }
			GameObject go = mb.m_GameObject;
			if (mb.m_Destroyed || go.m_Asset || !go.activeInHierarchy) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				StartQueue.Add(mb);
				Call(mb, mb.m_Msg.Awake, null);
				if (mb.m_Destroyed || !go.activeInHierarchy) return;
			}
			if (mb.m_Enabled && !mb.m_EnableSent)
			{
				mb.m_EnableSent = true;
				Call(mb, mb.m_Msg.OnEnable, null);
			}
		}

		internal static void Sleep(MonoBehaviour mb)
		{
			if (!mb.m_EnableSent) return;
			mb.m_EnableSent = false;
			Call(mb, mb.m_Msg.OnDisable, null);
		}

		internal static void Flush()
		{
			while (Pending.Count > 0)
			{
				List<MonoBehaviour> list = Pending;
				Pending = new List<MonoBehaviour>();
				foreach (MonoBehaviour mb in list) Wake(mb);
			}
		}

		internal static void ActiveChanged(GameObject go, bool active)
		{
			Version++;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (active) Wake(mb);
				else
				{
					Sleep(mb);
					mb.StopAllCoroutines();
				}
			}
			foreach (Transform t in go.m_Transform.m_Children.ToArray())
			{
				if (t.m_GameObject.m_ActiveSelf && t.m_Parent == go.m_Transform) ActiveChanged(t.m_GameObject, active);
			}
		}

		/// <summary>
		/// This runs at once, as Unity's DestroyImmediate does. A timed or deferred Destroy goes
		/// through DestroyQueue, which Frame drains after OnGUI.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject owner = obj as GameObject ?? (obj as Component)?.m_GameObject;
			if (owner != null && owner.m_Asset)
			{
				LogError("Destroying assets is not permitted to avoid data loss (" + obj.name + ").");
				return;
			}
			if (obj is GameObject go) DestroyObject(go);
			else if (obj is Transform) LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.m_Destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go.m_Destroying) return;
			Version++;
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all) g.m_Destroying = true;
			if (!go.m_Asset)
			{
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components.ToArray()) if (c is MonoBehaviour mb) Sleep(mb);
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components.ToArray()) if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Call(mb, mb.m_Msg.OnDestroy, null);
				}
			}
			Transform p = go.m_Transform.m_Parent;
			if (p != null) p.m_Children.Remove(go.m_Transform);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					if (c is MonoBehaviour mb) mb.StopAllCoroutines();
					c.m_Destroyed = true;
				}
				g.m_Destroyed = true;
			}
			Version++;
		}

		static void Subtree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform t in go.m_Transform.m_Children) Subtree(t.m_GameObject, all);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb && !c.m_GameObject.m_Asset)
			{
				Sleep(mb);
				if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, mb.m_Msg.OnDestroy, null);
				mb.StopAllCoroutines();
			}
			c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
			Version++;
		}

		// Live scene objects of a type (objects active in hierarchy and their components), in creation order. The
		// lists are kept until the tree changes (Version), as physics queries ask for them many times a frame.
		internal static int Version;
		static int s_FoundFor = -1;
		static readonly Dictionary<Type, Object[]> s_Found = new Dictionary<Type, Object[]>();

		internal static Object[] LiveObjects(Type type)
		{
			if (s_FoundFor != Version)
			{
				s_Found.Clear();
				s_FoundFor = Version;
			}
			Object[] r;
			if (s_Found.TryGetValue(type, out r)) return r;
			List<Object> list = new List<Object>();
			bool wantGo = type.IsAssignableFrom(typeof(GameObject));
			for (int i = 0; i < Objects.Count; i++)
			{
				GameObject go = Objects[i];
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (wantGo) list.Add(go);
				List<Component> cs = go.m_Components;
				for (int k = 0; k < cs.Count; k++)
				{
					if (!cs[k].m_Destroyed && type.IsInstanceOfType(cs[k])) list.Add(cs[k]);
				}
			}
			r = list.ToArray();
			s_Found[type] = r;
			return r;
		}

		// ---- messages by name ----

		static MethodInfo[] Named(Type t, string name)
		{
			(Type, string) key = (t, name);
			MethodInfo[] r;
			if (s_Named.TryGetValue(key, out r)) return r;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
			{
				foreach (MethodInfo m in b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
				}
			}
			r = list.ToArray();
			s_Named[key] = r;
			return r;
		}

		// Calls the method of that name taking 0 parameters or 1 parameter (given the value); returns its result.
		internal static object Invoke(MonoBehaviour mb, string name, bool hasArg, object arg)
		{
			MethodInfo[] ms = Named(mb.GetType(), name);
			MethodInfo pick = null;
			object[] args = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; args = new object[] { arg }; break; }
				if (!hasArg && ps.Length == 0) { pick = m; break; }
			}
			if (pick == null)
			{
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) { pick = m; args = null; break; }
					if (!hasArg) { pick = m; args = new object[] { ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null }; break; }
				}
			}
			if (pick == null) return null;
			try
			{
				return pick.Invoke(mb, args);
			}
			catch (Exception ex)
			{
				LogException(ex);
				return null;
			}
		}

		internal static void Send(GameObject go, string name, bool hasArg, object arg, SendMessageOptions options)
		{
			if (!go.activeInHierarchy) return;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed || Named(mb.GetType(), name).Length == 0) continue;
				received = true;
				object r = Invoke(mb, name, hasArg, arg);
				if (r is IEnumerator e) StartCoroutine(mb, e);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!mb.m_GameObject.activeInHierarchy)
			{
				LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = mb;
			co.m_Stack.Push(routine);
			if (mb.m_Coroutines == null) mb.m_Coroutines = new List<Coroutine>();
			mb.m_Coroutines.Add(co);
			Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void Finish(Coroutine co)
		{
			co.m_Done = true;
			if (co.m_Owner.m_Coroutines != null) co.m_Owner.m_Coroutines.Remove(co);
		}

		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception ex)
				{
					LogException(ex);
					Finish(co);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) Finish(co);
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = cur;
				co.m_Frame = Time.frameCount;
				co.m_Eof = s_EofCount;
				if (cur is WaitForSeconds w) co.m_Until = Time.s_Time + w.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame && co.m_Eof < s_EofCount;
			if (endOfFrame || Time.frameCount <= co.m_Frame) return false;
			if (w is WaitForSeconds) return Time.s_Time >= co.m_Until - 1e-6;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine c) return c.m_Done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			if (endOfFrame) s_EofCount++;
			int n = Coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				Coroutine co = Coroutines[i];
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { Finish(co); continue; }
				if (Ready(co, endOfFrame)) Step(co);
			}
		}

		// ---- frame ----

		static void RunStarts()
		{
			List<MonoBehaviour> keep = new List<MonoBehaviour>();
			List<MonoBehaviour> q = StartQueue;
			for (int i = 0; i < q.Count; i++)
			{
				MonoBehaviour mb = q[i];
				if (mb.m_Destroyed || mb.m_Started) continue;
				if (!mb.isActiveAndEnabled) { keep.Add(mb); continue; }
				mb.m_Started = true;
				Call(mb, mb.m_Msg.Start, null);
			}
			StartQueue = keep;
		}

		static void Run(Func<Messages, MethodInfo> which, bool gui)
		{
			int n = Behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour mb = Behaviours[i];
				MethodInfo m = which(mb.m_Msg);
				if (m == null || !mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
				if (gui) GUI.BeginCall();
				Call(mb, m, null);
			}
		}

		internal static void Frame()
		{
			if (PendingScene != null)
			{
				string s = PendingScene;
				PendingScene = null;
				LoadScene(s);
				foreach (AsyncOperation op in PendingOps) op.m_Done = true;
				PendingOps.Clear();
			}
			Time.Advance();
			Input.BeginFrame();
			RunStarts();
			Run(m => m.Update, false);
			RunCoroutines(false);
			Run(m => m.LateUpdate, false);
			GUI.s_Labels.Clear();
			GUI.s_Textures.Clear();
			// OnGUI is called once per Frame here. In Unity, it is called once per GUI event, at
			// least for layout and repaint, so several times a frame.
			Run(m => m.OnGUI, true);
			RunCoroutines(true);
			for (int i = 0; i < DestroyQueue.Count; i++)
			{
				// A queued destroy runs in the first Frame whose game time reaches its due time.
				// In Unity, a delayed Destroy is also processed after the frame's Update loop.
				if (DestroyQueue[i].Value > Time.s_Time + 1e-6) continue;
				Object o = DestroyQueue[i].Key;
				DestroyQueue.RemoveAt(i--);
				DestroyNow(o);
			}
			Objects.RemoveAll(g => g.m_Destroyed);
			Behaviours.RemoveAll(b => b.m_Destroyed);
			Coroutines.RemoveAll(c => c.m_Done);
			Input.EndFrame();
		}

		internal static void LoadScene(string name)
		{
			Action build;
			if (!Scenes.TryGetValue(name, out build))
			{
				LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (GameObject go in Objects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
			}
			Defer++;
			try
			{
				build();
			}
			finally
			{
				Defer--;
			}
			if (Defer == 0) Flush();
		}

		internal static void Quit()
		{
			// Only OnApplicationQuit is sent here, and the objects stay alive. In Unity, quitting
			// then disables and destroys every object, sending OnDisable and OnDestroy.
			foreach (MonoBehaviour mb in Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_Awoken) Call(mb, mb.m_Msg.OnApplicationQuit, null);
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in Objects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
			}
			Objects.Clear();
			Behaviours.Clear();
			StartQueue.Clear();
			Pending.Clear();
			Coroutines.Clear();
			DestroyQueue.Clear();
			Scenes.Clear();
			PendingScene = null;
			PendingOps.Clear();
			Defer = 0;
			Version++;
			s_Logged.Clear();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// Scenes are registered by the host (EngineHost.RegisterScene); a load takes place at the start of the next frame.
	public static class SceneManager
	{
		/// <summary>
		/// Only the scene-name overload exists here. The operation has no allowSceneActivation, and
		/// the whole load happens at the start of the next Frame. In Unity, an async load can span
		/// several frames.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			EngineLoop.PendingScene = sceneName;
			EngineLoop.PendingOps.Add(op);
			return op;
		}
	}
}
