// Stand-in for the game engine (UnityEngine): audio sources and the mixer (no sound, just state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Playing lasts 1 s (a clip's length here) divided by the pitch, or until Stop when looping.
	public class AudioSource : Behaviour
	{
		public float pitch = 1f;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool m_Playing;
		float m_Start;

		float Duration { get { return 1f / Math.Max(Math.Abs(pitch), 0.01f); } }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing) return false;
				if (!loop && Time.time >= m_Start + Duration) m_Playing = false;
				return m_Playing;
			}
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			m_Playing = true;
			m_Start = Time.time + delay;
		}

		public void Stop() { m_Playing = false; }
	}
}

namespace UnityEngine.Audio
{
	// Exposed parameters keep the values set; the data file lists their names.
	public class AudioMixer : Object
	{
		Dictionary<string, float> m_Values = new Dictionary<string, float>();

		internal AudioMixer() { }

		internal void Expose(string parameter)
		{
			if (!m_Values.ContainsKey(parameter)) m_Values[parameter] = 0f;
		}

		public bool SetFloat(string name, float value)
		{
			m_Values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return m_Values.TryGetValue(name, out value);
		}
	}
}
