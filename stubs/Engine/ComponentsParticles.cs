// Stand-in for the game engine (UnityEngine): particle systems as settings and a playing flag (no particles drawn).
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant) { this.constant = constant; constantMin = constant; constantMax = constant; }
			public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color color;
			public Color colorMin;
			public Color colorMax;

			public MinMaxGradient(Color color) { this.color = color; colorMin = color; colorMax = color; }
			public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct Burst
		{
			public float time;
			public short minCount;
			public short maxCount;

			public Burst(float time, short count) { this.time = time; minCount = count; maxCount = count; }
			public Burst(float time, short minCount, short maxCount) { this.time = time; this.minCount = minCount; this.maxCount = maxCount; }
		}

		// The modules are views: their setters write to the system.
		public struct MainModule
		{
			readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem s) { m_System = s; }

			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public MinMaxCurve gravityModifier { get { return m_System.m_Gravity; } set { m_System.m_Gravity = value; } }
			public float gravityModifierMultiplier { get { return m_System.m_Gravity.constant; } set { m_System.m_Gravity = value; } }
			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
			public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
			public float simulationSpeed { get { return m_System.m_SimulationSpeed; } set { m_System.m_SimulationSpeed = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem s) { m_System = s; }

			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
			public float rateOverTimeMultiplier { get { return m_System.m_RateOverTime.constant; } set { m_System.m_RateOverTime = value; } }
			public MinMaxCurve rateOverDistance { get { return m_System.m_RateOverDistance; } set { m_System.m_RateOverDistance = value; } }
			public float rateOverDistanceMultiplier { get { return m_System.m_RateOverDistance.constant; } set { m_System.m_RateOverDistance = value; } }
			public int burstCount { get { return m_System.m_Bursts.Length; } }

			public void SetBursts(Burst[] bursts) { m_System.m_Bursts = bursts == null ? new Burst[0] : (Burst[])bursts.Clone(); }
		}

		float m_Duration = 5f;
		bool m_Loop = true;
		MinMaxCurve m_Gravity = 0f;
		MinMaxGradient m_StartColor = Color.white;
		MinMaxCurve m_StartSize = 1f;
		MinMaxCurve m_StartLifetime = 5f;
		MinMaxCurve m_StartSpeed = 5f;
		float m_SimulationSpeed = 1f;
		bool m_EmissionEnabled = true;
		MinMaxCurve m_RateOverTime = 10f;
		MinMaxCurve m_RateOverDistance = 0f;
		Burst[] m_Bursts = new Burst[0];
		bool m_Playing;
		float m_Started;
		int m_Count;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public Color startColor { get { return m_StartColor.color; } set { m_StartColor = value; } }
		public float startSize { get { return m_StartSize.constant; } set { m_StartSize = value; } }
		public float startLifetime { get { return m_StartLifetime.constant; } set { m_StartLifetime = value; } }
		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		// Off unless the data turns it on: then a copy made by Instantiate starts playing.
		public bool playOnAwake;
		public int particleCount { get { return isPlaying || m_Count > 0 ? m_Count : 0; } }

		// A looping system plays until Stop; another one for its duration plus the particles' lifetime.
		public bool isPlaying
		{
			get
			{
				if (m_Playing && !m_Loop && Time.time >= m_Started + (m_Duration + m_StartLifetime.constantMax) / Math.Max(m_SimulationSpeed, 0.01f)) m_Playing = false;
				return m_Playing;
			}
		}

		public bool isStopped { get { return !isPlaying; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			if (!isPlaying) m_Started = Time.time;
			m_Playing = true;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			m_Count = 0;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Clear(false);
		}

		public void Emit(int count) { m_Count += count; }

		ParticleSystem[] Children()
		{
			System.Collections.Generic.List<ParticleSystem> list = new System.Collections.Generic.List<ParticleSystem>();
			foreach (Transform t in transform)
			{
				ParticleSystem p = t.GetComponent<ParticleSystem>();
				if (p != null) list.Add(p);
			}
			return list.ToArray();
		}
	}
}
