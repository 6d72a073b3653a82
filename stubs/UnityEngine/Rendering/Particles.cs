// Stand-in for Unity's ParticleSystem and ParticleSystemRenderer: play state over time, and module settings; no particle is simulated.
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		float m_PlayStart, m_ClearedAt = float.NegativeInfinity, m_AliveUntil = float.NegativeInfinity;
		// Unity's defaults for a new system.
		internal float m_Duration = 5f, m_StartLifetime = 5f, m_ShapeRadius = 1f;
		internal bool m_Loop = true, m_PlayOnAwake = true, m_EmissionEnabled = true;

		// The modules write through to their system, as Unity's do.
		public struct MainModule
		{
			readonly ParticleSystem m_PS;
			internal MainModule(ParticleSystem ps) { m_PS = ps; }
			public float duration { get => m_PS.m_Duration; set => m_PS.m_Duration = value; }
			public bool loop { get => m_PS.m_Loop; set => m_PS.m_Loop = value; }
			public bool playOnAwake { get => m_PS.m_PlayOnAwake; set => m_PS.m_PlayOnAwake = value; }
			public float startLifetime { get => m_PS.m_StartLifetime; set => m_PS.m_StartLifetime = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_PS;
			internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
			public bool enabled { get => m_PS.m_EmissionEnabled; set => m_PS.m_EmissionEnabled = value; }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem m_PS;
			internal ShapeModule(ParticleSystem ps) { m_PS = ps; }
			public float radius { get => m_PS.m_ShapeRadius; set => m_PS.m_ShapeRadius = value; }
		}

		public struct EmitParams
		{
			public float rotation { get; set; }
			public Vector3 startSize3D { get; set; }
		}

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public ShapeModule shape => new ShapeModule(this);

		void OnEnable() { if (m_PlayOnAwake) Play(false); }
		void OnDisable() => Stop(false);

		// Emitting from Play for its duration (or until Stop when it loops); particles then live startLifetime longer.
		public bool isPlaying => m_Playing && (m_Loop || Time.time - m_PlayStart < m_Duration);
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren)
		{
			float emittedUntil = m_PlayStart + m_Duration;
			bool alive = isPlaying || Time.time < m_AliveUntil || (m_Playing && emittedUntil > m_ClearedAt && Time.time < emittedUntil + m_StartLifetime);
			return alive || (withChildren && Array.Exists(Children(), c => c.IsAlive(false)));
		}

		ParticleSystem[] Children() => Array.FindAll(GetComponentsInChildren<ParticleSystem>(true), p => p != this);

		public void Play() => Play(true);
		public void Play(bool withChildren)
		{
			if (!isPlaying) { m_PlayStart = Time.time; m_Playing = true; }
			if (withChildren) foreach (var c in Children()) c.Play(false);
		}
		public void Stop() => Stop(true);
		public void Stop(bool withChildren)
		{
			if (isPlaying) m_AliveUntil = Math.Max(m_AliveUntil, Time.time + m_StartLifetime);
			m_Playing = false;
			if (withChildren) foreach (var c in Children()) c.Stop(false);
		}
		public void Clear() => Clear(true);
		public void Clear(bool withChildren)
		{
			m_AliveUntil = float.NegativeInfinity;
			m_ClearedAt = Time.time;
			if (withChildren) foreach (var c in Children()) c.Clear(false);
		}
		/// <summary>
		/// No particle is made: Emit only keeps IsAlive true for startLifetime from now, so a count
		/// of 1 and a count of 100 act the same.
		/// </summary>
		public void Emit(int count) { if (count > 0) m_AliveUntil = Math.Max(m_AliveUntil, Time.time + m_StartLifetime); }
		/// <summary>
		/// The rotation and size in emitParams are ignored, unlike Unity, which gives them to the
		/// emitted particles.
		/// </summary>
		public void Emit(EmitParams emitParams, int count) => Emit(count);
	}

	public sealed class ParticleSystemRenderer : Renderer { }
}
