// Stand-in for the game engine (UnityEngine): audio sources, clips and the mixer (no sound, just state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_Length = 1f;

		internal AudioClip() { }

		public float length { get { return m_Length; } }
	}

	// Playing lasts the clip's length (1 s) divided by the pitch, or until Stop when looping.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f;
		public float volume = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		bool m_Playing;
		float m_Start;
		float m_PausedAt = -1f;

		float Duration { get { return (clip != null ? clip.length : 1f) / Math.Max(Math.Abs(pitch), 0.01f); } }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || m_PausedAt >= 0f) return false;
				if (!loop && Time.time >= m_Start + Duration) m_Playing = false;
				return m_Playing;
			}
		}

		public float time
		{
			get
			{
				if (!isPlaying) return 0f;
				float t = Math.Max(0f, Time.time - m_Start) * Math.Abs(pitch);
				return clip != null && clip.length > 0f ? t % clip.length : t;
			}
			set { m_Start = Time.time - value / Math.Max(Math.Abs(pitch), 0.01f); }
		}

		public void Play() { PlayDelayed(0f); }

		public void PlayDelayed(float delay)
		{
			m_Playing = true;
			m_PausedAt = -1f;
			m_Start = Time.time + delay;
		}

		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public void Stop()
		{
			m_Playing = false;
			m_PausedAt = -1f;
		}

		public void Pause()
		{
			if (isPlaying) m_PausedAt = Time.time;
		}

		public void UnPause()
		{
			if (m_PausedAt < 0f) return;
			m_Start += Time.time - m_PausedAt;
			m_PausedAt = -1f;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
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

		public bool ClearFloat(string name)
		{
			return m_Values.Remove(name);
		}
	}
}
