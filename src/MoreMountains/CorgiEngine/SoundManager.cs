using UnityEngine;
using Renvevo;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A class handling sound effects and background music
	/// </summary>
	public class SoundManager : Singleton<SoundManager>
	{
		/// the background music source
		protected AudioSource _backgroundMusic;
		/// whether music is on
		public bool MusicOn = true;
		/// whether sound effects are on
		public bool SfxOn = true;
		/// the default music volume
		[Range(0f,1f)]
		public float MusicVolume = 0.3f;
		/// the default sfx volume
		[Range(0f,1f)]
		public float SfxVolume = 1.0f;
		
		/// <summary>
		/// Plays the background music.
		/// </summary>
		/// <param name="Music">Music.</param>
		public virtual void PlayBackgroundMusic(AudioSource Music)
		{
			// With music off, the current track keeps playing and the new source is ignored.
			if (!MusicOn)
				return;
			
			if (_backgroundMusic != null)
			{
				_backgroundMusic.Stop();
			}
			// The source belongs to the caller. The previous one is stopped but not destroyed.
			_backgroundMusic = Music;
			_backgroundMusic.volume = MusicVolume;
			_backgroundMusic.loop = true;
			_backgroundMusic.Play();
		}

		/// <summary>
		/// Plays the specified sound at the specified location.
		/// </summary>
		/// <param name="Sfx">Sfx.</param>
		/// <param name="Location">Location.</param>
		public virtual AudioSource PlaySound(AudioClip Sfx, Vector3 Location, bool loop = false)
		{
			// Returns null when effects are off or there is no clip, so callers must check for
			// null.
			if (!SfxOn)
				return null;

			if (Sfx == null)
			{
				return null;
			}		
			
			// Each call creates a new host object. Non-looping hosts destroy themselves after the
			// clip's length. Looping hosts stay until the caller destroys source.gameObject.
			GameObject temporaryAudioHost = new GameObject("TempAudio");
			temporaryAudioHost.transform.position = Location;
			var source = temporaryAudioHost.AddComponent<AudioSource>();
			source.loop = loop;
			source.clip = Sfx;
			// Volume comes from MusicManager.sfxVolume, not from SfxVolume.
			source.volume = Singleton<MusicManager>.Instance.sfxVolume;
			source.Play();
			
			if (Sfx != null && !loop)
			{
				// The delay is the clip length in seconds. For example, a 1.5 s clip has its host
				// removed 1.5 s after this call.
				Destroy(temporaryAudioHost,Sfx.length);
			}
			return source;
		}

		/// <summary>
		/// Plays the specified sound at the specified location.
		/// </summary>
		/// <param name="Sfx">Sfx.</param>
		/// <param name="Location">Location.</param>
		public virtual AudioSource PlaySpatializedSound(AudioClip Sfx, Vector3 Location, float minDist, float maxDist, bool loop = false)
		{
			if (!SfxOn)
				return null;

			if (Sfx == null)
			{
				return null;
			}		

			GameObject temporaryAudioHost = new GameObject("TempAudio");
			temporaryAudioHost.transform.position = Location;
			var source = temporaryAudioHost.AddComponent<AudioSource>();
			source.loop = loop;
			// Fully 3D, so loudness falls between minDist and maxDist. Doppler is off, so movement
			// never shifts the pitch.
			source.spatialBlend = 1;
			source.minDistance = minDist;
			source.maxDistance = maxDist;
			source.rolloffMode = AudioRolloffMode.Custom;
			source.dopplerLevel = 0;
			source.clip = Sfx;
			source.volume = Singleton<MusicManager>.Instance.sfxVolume;
			source.Play();

			if (Sfx != null && !loop)
			{
				Destroy(temporaryAudioHost, Sfx.length);
			}
			return source;
		}
	}
}
