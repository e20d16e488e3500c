// Stand-in for the game engine (UnityEngine): particle systems as settings and a playing flag (no particles drawn).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant) { this.constant = constant; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color color;

			public MinMaxGradient(Color color) { this.color = color; }
			/// <summary>
			/// Only max is kept and min is dropped, so startColor reads back as one colour; in
			/// Unity a two-colour gradient keeps both colorMin and colorMax.
			/// </summary>
			public MinMaxGradient(Color min, Color max) { color = max; }

			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		// Bursts are not kept: no particles are made.
		public struct Burst
		{
			public Burst(float time, short count) { }
		}

		// The modules are views: their setters write to the system.
		public struct MainModule
		{
			readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem s) { m_System = s; }

			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public MinMaxCurve gravityModifier { get { return m_System.m_Gravity; } set { m_System.m_Gravity = value; } }
			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;

			internal EmissionModule(ParticleSystem s) { m_System = s; }

			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
			public float rateOverTimeMultiplier { get { return m_System.m_RateOverTime.constant; } set { m_System.m_RateOverTime = value; } }
			public float rateOverDistanceMultiplier { get { return m_System.m_RateOverDistance.constant; } set { m_System.m_RateOverDistance = value; } }

			public void SetBursts(Burst[] bursts) { }
		}

		float m_Duration = 5f;
		MinMaxCurve m_Gravity = 0f;
		MinMaxGradient m_StartColor = Color.white;
		MinMaxCurve m_RateOverTime = 10f;
		MinMaxCurve m_RateOverDistance = 0f;
		bool m_Playing;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		public Color startColor { get { return m_StartColor.color; } set { m_StartColor = value; } }
		// Off unless the data turns it on: then a copy made by Instantiate starts playing.
		public bool playOnAwake;

		// It loops: it plays until Stop.
		public bool isPlaying { get { return m_Playing; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			m_Playing = true;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
		}

		/// <summary>
		/// Gathers direct children only, and the nested calls pass false, so grandchildren are
		/// never played or stopped; Unity's withChildren reaches every descendant system.
		/// </summary>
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
