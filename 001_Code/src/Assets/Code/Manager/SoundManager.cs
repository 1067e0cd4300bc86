/*
 * Plays music and sound effects through two AudioSources: a looping music source and an effects
 * source used with PlayOneShot. The named Play* helpers pass a serialized clip to Play, which
 * re-applies the saved effects volume times a modifier before each shot. Clip arrays go through
 * PlayRandom, which remembers the last index per sound name so the same clip is not picked twice
 * in a row. The music volume is read from saved parameters at Start, and raising it from zero
 * restarts playback. The static Instance is set in OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Manager
{
    public class SoundManager : MonoBehaviour
    {
        [Header("Audio sources")]
        public AudioSource AudioSourceMusic;
        public AudioSource AudioSourceSoundFX;

        [Header("Music clips")]
        public AudioClip MenuMusic;
        public AudioClip InGameMusic;
        private AudioSource currentMusic;

        [Header("Audio clips")]
        public AudioClip ObjectiveCompleted;
        public AudioClip Stamp;
        public AudioClip TrainHorn;
        public AudioClip TrainBraking;
        public AudioClip[] PickCards;
        public AudioClip[] ShoveCards;
        public AudioClip PlusOne;
        public AudioClip TurnAction;
        public AudioClip Constuction;
        public AudioClip ObjectiveCompleteJingle;
        public AudioClip PlayerJump;
        public AudioClip PlayerWinCrown;

        [Header("Audio UI clips")]
        public AudioClip ButtonClick;
        public AudioClip ButtonRelease;
        public AudioClip ButtonToggle;
        public AudioClip Attention;
        public AudioClip Whistle;
        public AudioClip[] Bubble;
        public AudioClip[] Swish;
        public AudioClip[] SlowSwishUp;
        public AudioClip[] SlowSwishDown;
        public AudioClip ShowObjectivePopup;
        public AudioClip HideObjectivePopup;

        public static SoundManager Instance;

        /// <summary>
        /// Last clip index picked for each random-sound name; -1 means nothing has been played yet
        /// under that name.
        /// </summary>
        private Dictionary<string, int> _dicLastRandomClipIndex = new Dictionary<string, int>();

        private void OnEnable()
        {
            Instance = this;
        }

        void Start()
        {
            // PersistenceManager.Instance and its Parameters must exist by the time Start runs.
            SetMusicVolume(PersistenceManager.Instance.Parameters.MusicVolume);
        }

        public void SetMusicVolume(float volume)
        {
            // The old volume is read first so that a change from exactly zero to a value above
            // zero can be detected.
            float oldVolume = AudioSourceMusic.volume;
            AudioSourceMusic.volume = volume;
            // Zero volume also mutes the source, and PlayMusic checks the mute flag before
            // starting playback.
            AudioSourceMusic.mute = volume == 0f;
            // Example: old 0, new 0.4 unmutes and restarts the current clip; old 0.2, new 0.4 only
            // changes the volume and leaves playback as it is.
            if (oldVolume == 0f && volume > 0f)
            {
                PlayMusic();
            }
        }
        public void SetSoundFXVolume(float volume)
        {
            AudioSourceSoundFX.volume = volume;
            AudioSourceSoundFX.mute = volume == 0f;
        }

        //============================================
        // music
        //============================================
        public void PlayMusic()
        {
            // Loop is set even while muted, so playback started later by SetMusicVolume still
            // loops.
            if (AudioSourceMusic != null)
            {
                AudioSourceMusic.loop = true;
                if (!AudioSourceMusic.mute)
                {
                    AudioSourceMusic.Play();
                }
            }
        }
        public void SetMusic(AudioClip audioClip)
        {
            // Only swaps the clip; nothing plays until PlayMusic runs, as PlayMenuMusic and
            // PlayInGameMusic do right after.
            AudioSourceMusic.clip = audioClip;
        }
        public void PlayMenuMusic()
        {
            SetMusic(MenuMusic);
            PlayMusic();
        }

        public void PlayInGameMusic()
        {
            SetMusic(InGameMusic);
            PlayMusic();
        }


        public void Play(AudioClip audioClip, float volumeModifier = 1f)
        {
            if (AudioSourceSoundFX != null)
            {
                AudioSourceSoundFX.loop = false;
                // The volume is recomputed on every call from the saved effects volume. Example: a
                // saved 0.8 with modifier 0.5 gives 0.4, and a product of 0 mutes the source.
                SetSoundFXVolume(PersistenceManager.Instance.Parameters.SoundFXVolume * volumeModifier);
                AudioSourceSoundFX.PlayOneShot(audioClip);
            }
        }

        public void PlayWithDelay(AudioClip audioClip, float delay)
        {
            // Runs as a coroutine on this component, so the sound is dropped if this GameObject is
            // deactivated or destroyed before the delay ends.
            StartCoroutine(PlayAsync(audioClip, delay));
        }

        public void PlayRandom(string soundName, AudioClip[] audioClips, float volumeModifier=1f)
        {
            int previousIndex = -1;
            // On the first call for a name, -1 is stored, so any index is accepted that time.
            if (_dicLastRandomClipIndex.ContainsKey(soundName))
            {
                previousIndex = _dicLastRandomClipIndex[soundName];
            }
            else
            {
                _dicLastRandomClipIndex.Add(soundName, -1);
            }

            int clipIndex = previousIndex;

            // Rerolls until the index differs from the last one for this name. Example: 3 clips
            // with last index 1, so a roll of 1 is redrawn and 0 or 2 is kept. Random.Range with
            // int bounds excludes the maximum, so indices stay in 0 to Length-1.
            while (clipIndex == previousIndex)
            {
                clipIndex = Random.Range(0, audioClips.Length);
                // With a single clip, no other index exists, so the loop stops after one roll.
                // With an empty array Random.Range returns 0 and the array access below throws
                // IndexOutOfRangeException.
                if (audioClips.Length <= 1)
                {
                    break;
                }
            }

            _dicLastRandomClipIndex[soundName] = clipIndex;
            Play(audioClips[clipIndex], volumeModifier);
        }

        public void PlayObjectiveCompleted()
        {
            Play(ObjectiveCompleted);
        }

        public void PlayStamp()
        {
            Play(Stamp);
        }

        public void PlayTrainHorn()
        {
            Play(TrainHorn);
        }

        public void PlayTrainBraking()
        {
            Play(TrainBraking);
        }

        public void PlayPickCard()
        {
            PlayRandom("PickCards", PickCards);
        }

        public void PlayShoveCard()
        {
            PlayRandom("ShoveCards", ShoveCards);
        }

        public void PlayButtonClick()
        {
            Play(ButtonClick);
        }

        /// <summary>
        /// Zoom sounds reuse the slow swish pools, so they share that pool's no-repeat history
        /// under the same name.
        /// </summary>
        public void PlayZoomIn()
        {
            PlaySlowSwishUp();
        }

        public void PlayZoomOut()
        {
            PlaySlowSwishDown();
        }

        public void PlayButtonStartGame()
        {
            PlayWhistle();
        }

        public void PlaySlowSwishDown(float volumeModifier = 1f)
        {
            PlayRandom("SlowSwishDown", SlowSwishDown, volumeModifier);
        }

        public void PlaySlowSwishUp(float volumeModifier = 1f)
        {
            PlayRandom("SlowSwishUp", SlowSwishUp, volumeModifier);
        }

        public void PlayButtonRelease()
        {
            Play(ButtonRelease);
        }

        public void PlayButtonToggle()
        {
            Play(ButtonToggle);
        }

        public void PlayAttention()
        {
            Play(Attention);
        }

        public void PlayWhistle()
        {
            Play(Whistle);

        }

        public void PlayBubble()
        {
            PlayRandom("Bubble", Bubble);
        }

        public void PlaySwish()
        {
            PlayRandom("Swish", Swish);
        }

        public void PlayTurnAction()
        {
            Play(TurnAction);
        }

        public void PlayConstuction()
        {
            Play(Constuction);
        }

        public void PlayShowObjectivePopup()
        {
            Play(ShowObjectivePopup);
        }

        public void PlayHideObjectivePopup()
        {
            Play(HideObjectivePopup);
        }

        public void PlayObjectiveCompleteJingle()
        {
            Play(ObjectiveCompleteJingle);
        }

        public void PlayPlusOne()
        {
            Play(PlusOne);
        }

        public void PlayPlayerJump()
        {
            Play(PlayerJump);
        }

        public void PlayPlayerWinCrown()
        {
            Play(PlayerWinCrown);
        }

        private IEnumerator PlayAsync(AudioClip audioClip, float time)
        {
            // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the sound waits until
            // time resumes.
            yield return new WaitForSeconds(time);
            Play(audioClip);
        }
    }

}
