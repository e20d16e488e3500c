// Stand-in for the game engine (UnityEngine): legacy animation as clip names, speeds and times (no posing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps legacy animation only as per-state timers that catch up from Time.time when read. A
	/// state reaching its clip's end, or zero when its speed is negative, always stops and disables
	/// itself, unlike Unity, where a wrap mode such as Loop or PingPong keeps the state running. No
	/// wrap mode exists here at all.
	/// </summary>
	public class AnimationClip : Object
	{
		float m_Length = 1f;

		public float length { get { return m_Length; } internal set { m_Length = value; } }
	}

	// Time runs lazily from Time.time: it is brought up to date whenever the state is read or changed.
	public class AnimationState
	{
		float m_Speed = 1f;
		float m_Time;
		float m_Stamp;
		bool m_Enabled;
		public string name;
		public AnimationClip clip;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		internal AnimationState Copy()
		{
			Sync();
			AnimationState s = new AnimationState(name, clip);
			s.m_Speed = m_Speed;
			s.m_Time = m_Time;
			s.m_Stamp = m_Stamp;
			s.m_Enabled = m_Enabled;
			return s;
		}

		void Sync()
		{
			float now = Time.time;
			if (m_Enabled)
			{
				m_Time += (now - m_Stamp) * m_Speed;
				if (m_Speed >= 0f ? m_Time >= length : m_Time <= 0f)
				{
					m_Time = m_Speed >= 0f ? length : 0f;
					m_Enabled = false;
				}
			}
			m_Stamp = now;
		}

		public float length { get { return clip != null ? clip.length : 1f; } }
		public float speed { get { return m_Speed; } set { Sync(); m_Speed = value; } }
		public float time { get { Sync(); return m_Time; } set { Sync(); m_Time = value; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		public bool enabled { get { Sync(); return m_Enabled; } set { Sync(); m_Enabled = value; } }

		internal void Start()
		{
			Sync();
			if (!m_Enabled) m_Time = 0f;
			m_Enabled = true;
		}

		internal void Halt()
		{
			Sync();
			m_Enabled = false;
			m_Time = 0f;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		// Data line "clips = idle; run" gives the clip names (1 s each); the first is the default clip.
		string[] clips;
		List<AnimationState> m_States;
		int m_BuiltFor;
		AnimationClip m_Clip;

		// The states belong to this very component (a copy made by Instantiate gets its own).
		List<AnimationState> States
		{
			get
			{
				if (m_States != null && m_BuiltFor == GetInstanceID()) return m_States;
				List<AnimationState> list = new List<AnimationState>();
				if (m_States != null)
				{
					foreach (AnimationState s in m_States) list.Add(s.Copy());
				}
				else if (clips != null)
				{
					foreach (string n in clips)
					{
						string cn = n.Trim();
						if (cn == "") continue;
						AnimationClip c = new AnimationClip();
						c.name = cn;
						list.Add(new AnimationState(cn, c));
					}
				}
				m_States = list;
				m_BuiltFor = GetInstanceID();
				if (m_Clip == null && list.Count > 0) m_Clip = list[0].clip;
				if (list.Count > 0 && gameObject.activeInHierarchy) list[0].Start();
				return list;
			}
		}

		public AnimationClip clip
		{
			get { List<AnimationState> s = States; return m_Clip; }
			set { m_Clip = value; }
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in States)
				{
					if (s.name == name) return s;
				}
				return null;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		// The named state plays alone (a cross-fade is instant here).
		public bool Play(string animation)
		{
			AnimationState st = this[animation];
			if (st == null) return false;
			foreach (AnimationState s in States)
			{
				if (s != st) s.Halt();
			}
			st.Start();
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in States) s.Halt();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			List<AnimationState> list = States;
			AnimationState old = this[newName];
			if (old != null) list.Remove(old);
			list.Add(new AnimationState(newName, clip));
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States).GetEnumerator();
		}
	}
}
