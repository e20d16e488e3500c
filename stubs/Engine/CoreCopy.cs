// Stand-in for the game engine (UnityEngine): Instantiate as a deep copy with references inside the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class EngineCopy
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_PlainStruct = new Dictionary<Type, bool>();
		static readonly MethodInfo s_Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object original, Transform parent, bool hasPose, Vector3 pos, Quaternion rot, bool worldStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component oc) src = oc.gameObject;
			if (src == null) return CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject copy;
			EngineLoop.Defer++;
			try
			{
				copy = CopyTree(src, null, map, pairs);
				for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
				copy.name = src.name + "(Clone)";
				Transform ct = copy.transform, st = src.transform;
				if (parent != null)
				{
					ct.m_Parent = parent;
					parent.m_Children.Add(ct);
					if (hasPose) { ct.position = pos; ct.rotation = rot; }
					else if (worldStays) { ct.position = st.position; ct.rotation = st.rotation; }
				}
				else if (hasPose) { ct.m_LocalPosition = pos; ct.localRotation = rot; }
				else { ct.m_LocalPosition = st.position; ct.localRotation = st.rotation; }
			}
			finally
			{
				EngineLoop.Defer--;
				EngineLoop.Version++;
			}
			if (EngineLoop.Defer == 0) EngineLoop.Flush();
			foreach (ParticleSystem p in copy.GetComponentsInChildren<ParticleSystem>()) if (p.playOnAwake) p.Play(false);
			return original is Component ? (Object)map[original] : copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject g = new GameObject(src.name);
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.layer = src.layer;
			g.tag = src.tag;
			map[src] = g;
			Transform t = g.m_Transform, s = src.m_Transform;
			map[s] = t;
			t.m_LocalPosition = s.m_LocalPosition;
			t.m_LocalRotation = s.m_LocalRotation;
			t.m_LocalScale = s.m_LocalScale;
			t.m_EulerHint = s.m_EulerHint;
			t.m_HasEulerHint = s.m_HasEulerHint;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Components.ToArray())
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				EngineLoop.Attach(g, d);
				map[c] = d;
				pairs.Add(c);
				pairs.Add(d);
			}
			foreach (Transform child in s.m_Children.ToArray())
			{
				if (!child.m_GameObject.m_Destroyed) CopyTree(child.m_GameObject, t, map, pairs);
			}
			return g;
		}

		// Every field below Component/Behaviour/MonoBehaviour (public and private, inherited too).
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] r;
			if (s_Fields.TryGetValue(type, out r)) return r;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				list.AddRange(t.GetFields(Fields));
			}
			r = list.ToArray();
			s_Fields[type] = r;
			return r;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			// Every instance field is copied, private and [NonSerialized] ones included. Unity's
			// Instantiate copies only serialized fields and leaves the rest at their
			// field-initialiser values, so a copy here carries over runtime state, such as
			// dictionaries, hash sets and private counters, that in Unity would start fresh.
			foreach (FieldInfo f in FieldsOf(src.GetType()))
			{
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
			}
			if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
		}

		// Objects of the copied tree map to their copies, other Objects are shared; arrays, lists, dictionaries and
		// sets are new; engine-side and [Serializable] plain classes are copied member by member.
		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o)
			{
				object c;
				return map.TryGetValue(o, out c) ? c : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type) return v;
			if (t.IsValueType)
			{
				if (PlainStruct(t)) return v;
				object boxed = s_Clone.Invoke(v, null);
				foreach (FieldInfo f in AllFields(t)) f.SetValue(boxed, CopyValue(f.GetValue(v), map));
				return boxed;
			}
			object done;
			if (map.TryGetValue(v, out done)) return done;
			if (v is Array a && a.Rank == 1)
			{
				Array na = (Array)a.Clone();
				map[v] = na;
				if (!PlainElement(t.GetElementType()))
				{
					for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList nl = (IList)Activator.CreateInstance(t, src.Count);
				map[v] = nl;
				foreach (object e in src) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(t);
				map[v] = nd;
				foreach (DictionaryEntry e in d) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
				return nd;
			}
			if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
			{
				try
				{
					object n = Activator.CreateInstance(t, v);
					map[v] = n;
					return n;
				}
				catch (Exception)
				{
					return v;
				}
			}
			string ns = t.Namespace ?? "";
			bool engine = ns == "UnityEngine" || ns.StartsWith("UnityEngine.");
			bool serializable = (t.Attributes & TypeAttributes.Serializable) != 0 && !ns.StartsWith("System") && !t.IsDefined(typeof(CompilerGeneratedAttribute), false);
			if (t.IsClass && (engine || serializable))
			{
				object n = s_Clone.Invoke(v, null);
				map[v] = n;
				foreach (FieldInfo f in AllFields(t)) f.SetValue(n, CopyValue(f.GetValue(v), map));
				return n;
			}
			return v;
		}

		static List<FieldInfo> AllFields(Type type)
		{
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) list.AddRange(t.GetFields(Fields));
			return list;
		}

		static bool PlainElement(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && PlainStruct(t)); }

		// A struct holding no references (vectors, colours…) is copied as it is.
		static bool PlainStruct(Type t)
		{
			bool r;
			if (s_PlainStruct.TryGetValue(t, out r)) return r;
			s_PlainStruct[t] = true;
			r = true;
			foreach (FieldInfo f in AllFields(t))
			{
				Type ft = f.FieldType;
				if (!(ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && PlainStruct(ft)))) { r = false; break; }
			}
			s_PlainStruct[t] = r;
			return r;
		}

		// Materials, textures and other assets: the type's copy constructor if it has one, else a member copy.
		static Object CloneAsset(Object original)
		{
			Type t = original.GetType();
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { t }, null);
			Object n;
			if (ctor != null) n = (Object)ctor.Invoke(new object[] { original });
			else
			{
				Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				n = (Object)s_Clone.Invoke(original, null);
				map[original] = n;
				foreach (FieldInfo f in AllFields(t)) f.SetValue(n, CopyValue(f.GetValue(original), map));
				n.NewID();
			}
			n.name = original.name + "(Clone)";
			return n;
		}
	}
}
