/*
 * Plays short sound clips through a pool of audio sources, and each request may wait only a
 * limited time to start. PlaySound starts loading a clip the first time its name is asked for and
 * queues a request with a deadline. TimedUpdate, run by the updater this manager registers with,
 * first drops overdue requests and then plays queued ones in order while a free source and a
 * loaded clip are available. The static SetSound and SetMusic read the stored preferences to set
 * SoundEnabled and to mute the background music object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound
{
    public class SoundManager : IUpdatable, ISoundManager
    {
        private readonly SoundRepository _soundRepository;
        private IEnumerable<AudioSource> _audioSources;
        private readonly IResourceManager _resourceManager;
        private readonly Queue<PlayRequest> _playQueue;
        /// <summary>
        /// Names already sent to the resource manager; entries are only ever added, so each clip is
        /// requested for loading at most once.
        /// </summary>
        private readonly HashSet<string> _requestedSounds;

        public SoundManager(SoundRepository soundRepository, IResourceManager resourceManager)
        {
            _soundRepository = soundRepository;
            _resourceManager = resourceManager;
            _playQueue = new Queue<PlayRequest>();
            _requestedSounds = new HashSet<string>();
        }

        /// <summary>
        /// Static and false until set, so PlaySound ignores every call until SetSound or this
        /// setter turns it on.
        /// </summary>
        public static bool SoundEnabled { get; set; }

        public void PlaySound(string name)
        {
            PlaySound(name, .5f);
        }

        public void PlaySound(string name, float maxDelay)
        {
            if (!SoundEnabled)
            {
                return;
            }

            if (maxDelay < 0)
            {
                throw new ArgumentOutOfRangeException("maxDelay");
            }

            ConditionallyAddRequest(name);
            // Example: a call at time 10 with the default delay of 0.5 gives a deadline of 10.5; a
            // request still unplayed once time passes 10.5 is dropped by TimedUpdate.
            _playQueue.Enqueue(new PlayRequest {MaxTime = Time.time + maxDelay, Name = name});
        }

        private void ConditionallyAddRequest(string name)
        {
            // A name already requested, or already held in the repository, is not loaded again.
            if (_requestedSounds.Contains(name))
            {
                return;
            }

            if (_soundRepository.Contains(name))
            {
                return;
            }

            _resourceManager.LoadResource(name);
            _requestedSounds.Add(name);
        }

        public void SetAudioSource(IEnumerable<AudioSource> sources)
        {
            _audioSources = sources;
        }

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public bool TimedUpdate(float dtime)
        {
            // The strict less-than keeps a request whose deadline equals the current time.
            while (_playQueue.Count > 0 && _playQueue.Peek().MaxTime < Time.time)
            {
                _playQueue.Dequeue();
            }

            while (_playQueue.Count > 0)
            {
                // SetAudioSource has to have been called before requests are queued, because this
                // line reads the source list.
                var source = _audioSources.FirstOrDefault(each => !each.isPlaying);
                // When every source is busy, the oldest request is dropped and this tick ends.
                if (source == null)
                {
                    Logger.Log("[Sound] Audiosource not found", LogLevel.Error);
                    _playQueue.Dequeue();
                    return true;
                }

                // A clip that is still loading keeps its request waiting; the expired check above
                // drops it once its delay has passed.
                if (!_soundRepository.Contains(_playQueue.Peek().Name))
                {
                    return true;
                }

                var request = _playQueue.Dequeue();
                source.clip = _soundRepository.GetEntry(request.Name);
                source.Play();

                Logger.Log("[SoundManager] Now playing: " + request.Name, LogLevel.Sound);
            }

            return true;
        }

        public static void SetMusic()
        {
            var bg = GameObject.Find("BackgroundMusic");
            if (bg == null)
            {
                return;
            }

            // A stored value of 0 or below mutes the music; with no stored value it plays.
            if (PlayerPrefs.HasKey("mfzm_music"))
			    bg.GetComponent<AudioSource>().mute = PlayerPrefs.GetFloat("mfzm_music") <= 0;
            else
                bg.GetComponent<AudioSource>().mute = false;
        }

        public static void SetSound()
        {
			if (PlayerPrefs.HasKey("mfzm_sound"))
                SoundEnabled = PlayerPrefs.GetFloat("mfzm_sound") > 0;
			else
                SoundEnabled = true;
        }

        private class PlayRequest
        {
            public float MaxTime;
            public string Name;
        }
    }
}
