/*
 * Plays one background track at a time through two AudioSources that swap roles. An ambient
 * AudioSource plays only alongside the PLAY track. The class also holds the music and effect
 * volumes, which are set by two sliders and saved in PlayerPrefs. Start loads the saved volumes
 * into the sliders and starts the MAIN track. ChangeMusic treats whichever source is playing as
 * the outgoing one. It switches instantly when MAIN is involved; otherwise it starts a Fade
 * coroutine that crossfades frame by frame. currentCoroutine holds the running fade so that a
 * later change can stop it.
 */
using Renvevo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MusicManager : Singleton<MusicManager>
{
    public enum eMusic
        {
            /// <summary>
            /// NONE is 0, so every other value minus one indexes musics: MAIN uses musics[0], EDIT
            /// [1], PLAY [2] and TUTO [3].
            /// </summary>
            NONE = 0,
            MAIN,
            EDIT,
            PLAY,
            TUTO
        }
        #region Variables =================================

        //Music
        public AudioSource currentSource;
        public AudioSource newSource;

        public List<AudioClip> musics;
        /// <summary>
        /// Volume change per second during a crossfade. It must be positive, or the Fade loop never
        /// ends.
        /// </summary>
        public float speedCrossFade;
        public GameObject ambientObject;

        public float musicVolume;
        public float sfxVolume;

        //UI
        public Slider soundMusicSlider;
        public Slider soundEffectSlider;

        [Header("=====SFX=====")]
        [Header("Menu")]
        public AudioClip sfxClose;
        public AudioClip sfxCreateMenuClick;
        public AudioClip sfxAdventureMenuClick;
        public AudioClip sfxPlayMenuClick;
        public AudioClip sfxClick;
        public AudioClip sfxPopupOpen;

        [Header("Edit")]
        public AudioClip sfxGroundPlaced;
        public AudioClip sfxCodeTook;
        public AudioClip sfxCodePlaced;
        public AudioClip sfxCodeLinked;
        public AudioClip sfxObjectPlaced;
        public AudioClip sfxBubbleDialog;

        [Header("Play")]
        public AudioClip sfxVictoryStart;
        public AudioClip sfxVictoryLoop;

        #endregion ========================================

        #region Fields =================================

        Coroutine currentCoroutine;
        private eMusic currentMusic;

        #endregion =========================================

        #region Unity

        void Start()
        {
            InitSound();
        }

        #endregion

        #region Methodes - Publics =====================================

        public void Init()
        {
            ChangeMusic(eMusic.MAIN);
        }

        //Music
        public void ChangeMusic(MusicManager.eMusic music)
        {
            // music must not be NONE, which maps to index -1, and musics needs an entry for every
            // other value.
            AudioClip toPlay = musics[((int)music) - 1];

            if (currentCoroutine != null)
            {
                // Stops any fade still in progress, so two coroutines never drive the same sources
                // at once.
                StopCoroutine(currentCoroutine);
            }


            // Any switch to or from MAIN is instant. currentMusic starts as NONE, and the first
            // change, from Init, targets MAIN, so it is instant too.
            if (currentMusic == eMusic.MAIN || music == eMusic.MAIN)
            {
                // The playing source is treated as outgoing and the idle one receives the new
                // clip, so the two sources alternate with each change.
                if (currentSource.isPlaying)
                {
                    ChangeMusicImmediately(currentSource, newSource, toPlay);
                }
                else
                {
                    ChangeMusicImmediately(newSource, currentSource, toPlay);
                }
            }
            else
            {
                if (currentSource.isPlaying)
                {
                    currentCoroutine = StartCoroutine(Fade(currentSource, newSource, toPlay));
                }
                else
                {
                    currentCoroutine = StartCoroutine(Fade(newSource, currentSource, toPlay));
                }
            }
            // Recorded at once, before any fade finishes, so the next call chooses between instant
            // and fade based on the track just requested.
            currentMusic = music;
        }
        #endregion ===============================================

        #region

        //Sound

        public void InitSound()
        {
            if (PlayerPrefs.HasKey("soundMusic"))
            {
                musicVolume = PlayerPrefs.GetFloat("soundMusic");
            }
            else
            {
                // Without a saved value, both volumes default to 1, the top of the AudioSource
                // volume range.
                musicVolume = 1;
            }

            if (PlayerPrefs.HasKey("soundEffect"))
            {
                sfxVolume = PlayerPrefs.GetFloat("soundEffect");
            }
            else
            {
                sfxVolume = 1;
            }

            soundMusicSlider.value = musicVolume;
            soundEffectSlider.value = sfxVolume;
            // Music starts only after the volumes are known, so the first track plays at the saved
            // level.
            Init();
        }

        public void SaveSound()
        {
            PlayerPrefs.SetFloat("soundMusic", musicVolume);
            PlayerPrefs.SetFloat("soundEffect", sfxVolume);
        }

        public void ModifySoundMusic()
        {
            musicVolume = soundMusicSlider.value;
            UpdateVolume();
        }

        public void ModifySoundEffect()
        {
            // Only stored here; no source volume changes, and SaveSound is what persists it.
            sfxVolume = soundEffectSlider.value;
        }

        private void UpdateVolume()
        {
            // Applies to whichever source is playing, falling back to newSource when currentSource
            // is idle.
            if (currentSource.isPlaying)
            {
                currentSource.volume = musicVolume;
            }
            else
            {
                newSource.volume = musicVolume;
            }
        }

        private void ChangeMusicImmediately(AudioSource current, AudioSource target, AudioClip toPlay)
        {
            AudioSource ambientSource = ambientObject.GetComponent<AudioSource>();

            // The volume is zeroed before stopping and disabling, which leaves the outgoing source
            // in the same state that Fade leaves it.
            current.volume = 0;
            current.Stop();
            current.enabled = false;

            target.enabled = true;
            target.clip = toPlay;
            target.volume = musicVolume;
            target.Play();
            // musics[2] is the PLAY clip. Only that clip keeps the ambient source enabled, at the
            // music volume.
            if (toPlay == musics[2])
            {
                ambientSource.enabled = true;
                ambientSource.volume = musicVolume;
            }
            else
            {
                ambientSource.volume = 0;
                ambientSource.Stop();
                ambientSource.enabled = false;
            }
        }

        IEnumerator Fade(AudioSource current, AudioSource target, AudioClip toPlay)
        {
            AudioSource ambientSource = ambientObject.GetComponent<AudioSource>();

            target.enabled = true;
            target.clip = toPlay;
            // The incoming track starts silent and is raised by the loop below.
            target.volume = 0;
            target.Play();
            if (toPlay == musics[2])
            {
                ambientSource.enabled = true;
                ambientSource.volume = 0;
            }

            // With music muted there is nothing to fade. The outgoing source is stopped only if it
            // is already silent, and the coroutine ends at once.
            if (musicVolume == 0)
            {
                if (current.volume <= 0)
                {
                    if (toPlay != musics[2])
                    {
                        ambientSource.volume = 0;
                        ambientSource.Stop();
                        ambientSource.enabled = false;
                    }

                    current.volume = 0;
                    current.Stop();
                    current.enabled = false;

                }
            }
            else
            {
                while (target.volume < musicVolume)
                {
                    // Example: speedCrossFade 0.5 at 50 frames per second gives 0.01 per frame, so
                    // reaching a musicVolume of 1 takes about 100 frames, or 2 seconds.
                    float velocity = Time.deltaTime * speedCrossFade;

                    current.volume -= velocity;
                    target.volume += velocity;
                    if (toPlay == musics[2])
                    {
                        ambientSource.volume += velocity;
                    }
                    else
                    {
                        ambientSource.volume -= velocity;
                    }

                    // Once the outgoing source is silent, it is stopped and disabled, and so is
                    // the ambient source unless the new clip is PLAY. The loop keeps running until
                    // the target reaches musicVolume.
                    if (current.volume <= 0)
                    {
                        if (toPlay != musics[2])
                        {
                            ambientSource.volume = 0;
                            ambientSource.Stop();
                            ambientSource.enabled = false;
                        }

                        current.volume = 0;
                        current.Stop();
                        current.enabled = false;

                    }

                    yield return null;
                }
            }
        }

        #endregion
    }
