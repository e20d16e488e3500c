// Stand-in for the game engine (UnityEngine): Object, GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public class Object
	{
		static int s_NextID;
		internal int m_ID = ++s_NextID;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public int GetInstanceID() { return m_ID; }

		internal void NewID() { m_ID = ++s_NextID; m_Destroyed = false; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override int GetHashCode() { return m_ID; }

		// Same object (a destroyed one also equals null), so that list searches never confuse two destroyed objects.
		public override bool Equals(object other) { return other == null ? m_Destroyed : ReferenceEquals(this, other); }

		static bool Dead(Object o) { return (object)o == null || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool dx = Dead(x), dy = Dead(y);
			if (dx || dy) return dx && dy;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !Dead(o); }

		public static Object Instantiate(Object original) { return EngineCopy.Instantiate(original, null, false, Vector3.zero, Quaternion.identity, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineCopy.Instantiate(original, null, true, position, rotation, false); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) EngineLoop.DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t)); }
		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component c) go = c.gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] a = EngineLoop.LiveObjects(typeof(T));
			T[] r = new T[a.Length];
			Array.Copy(a, r, a.Length);
			return r;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_Asset;
		internal bool m_DontDestroy;
		internal bool m_Destroying;
		int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		// Asset templates (prefabs from Resources) are outside the scene: never updated, never found.
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_Asset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!asset)
			{
				EngineLoop.Objects.Add(this);
				EngineLoop.Version++;
			}
		}

		public Transform transform { get { return m_Transform; } }
		/// <summary>
		/// Any int is stored here, unlike Unity, which rejects a layer outside 0..31 with a logged
		/// error.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		/// <summary>
		/// Any string is accepted and stored here, unlike Unity, which throws when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			if (m_Asset || m_Destroyed) return;
			bool now = activeInHierarchy;
			if (was != now) EngineLoop.ActiveChanged(this, now);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			bool rooted = name.StartsWith("/");
			List<GameObject> all = EngineLoop.Objects;
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.m_Destroyed || go.name != path[path.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.m_Transform;
				int k = path.Length - 2;
				while (k >= 0 && (object)t.m_Parent != null && t.m_Parent.name == path[k]) { t = t.m_Parent; k--; }
				if (k < 0 && (!rooted || (object)t.m_Parent == null)) return go;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < m_Components.Count; i++)
			{
				if (m_Components[i] is T t) return t;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < m_Components.Count; i++)
			{
				if (type.IsInstanceOfType(m_Components[i])) return m_Components[i];
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components) if (c is T t) list.Add(t);
			for (int i = 0; i < go.m_Transform.m_Children.Count; i++) Collect(go.m_Transform.m_Children[i].m_GameObject, includeInactive, list);
		}

		/// <summary>
		/// Every object up to the root is searched, whether active or not, unlike Unity's overload
		/// without includeInactive, which only returns components on active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				T c = t.m_GameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return m_Transform;
			Component c = (Component)Activator.CreateInstance(componentType, true);
			EngineLoop.Attach(this, c);
			return c;
		}

		public void SendMessage(string methodName) { EngineLoop.Send(this, methodName, false, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { EngineLoop.Send(this, methodName, true, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineLoop.Send(this, methodName, true, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { EngineLoop.Send(this, methodName, false, null, options); }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				EnabledChanged();
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }

		internal virtual void EnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_EnableSent;
		internal bool m_Started;
		internal List<Coroutine> m_Coroutines;
		internal Messages m_Msg;

		internal override void EnabledChanged()
		{
			if (m_Destroyed || m_GameObject == null || m_GameObject.m_Asset || !m_GameObject.activeInHierarchy) return;
			if (m_Enabled) EngineLoop.Wake(this);
			else EngineLoop.Sleep(this);
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }

		public void StopAllCoroutines()
		{
			if (m_Coroutines == null) return;
			foreach (Coroutine c in m_Coroutines.ToArray()) EngineLoop.Finish(c);
		}

		/// <summary>
		/// The message goes straight to standard error, unlike Unity, where print logs it as
		/// Debug.Log does.
		/// </summary>
		public static void print(object message) { Console.Error.WriteLine(message); }
	}
}
