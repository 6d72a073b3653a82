using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// Put this class on a non destroy on load object, and you'll get a persistent background music.
    /// </summary>
    public class BackgroundMusic : PersistentHumbleSingleton<BackgroundMusic>
    {
        public AudioClip SoundClip;
        protected AudioSource _source;

        // Use this for initialization
        protected virtual void Start()
        {
            // One AudioSource is added per instance at Start. A spatialBlend of 0 makes it fully
            // 2D, so the rolloff mode has no audible effect.
            _source = this.gameObject.AddComponent<AudioSource>();
            _source.playOnAwake = false;
            _source.spatialBlend = 0;
            _source.rolloffMode = AudioRolloffMode.Logarithmic;
            _source.loop = true;
            _source.clip = SoundClip;
            // playOnAwake is off, so playback starts only through SoundManager.
            SoundManager.Instance.PlayBackgroundMusic(_source);
        }
    }
}
