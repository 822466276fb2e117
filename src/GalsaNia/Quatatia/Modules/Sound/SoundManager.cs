/*
 * Plays named sounds through queued requests. A request starts loading its clip if the repository
 * lacks it and is queued with a deadline. Each TimedUpdate drops expired requests and then plays
 * queued ones in order. It stops at the first request whose clip is still missing, or whose source
 * is missing or busy. A null source falls back to the one set by SetDefaultAudioSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Sound
{
    public class SoundManager : ISoundManager, IUpdatable
    {
        private readonly SoundRepository _soundRepository;

        private readonly IResourceManager _resourceManager;
        
        private readonly Queue<PlayRequest> _playQueue;

        /// <summary>
        /// Names already sent to the resource manager. Each missing clip is requested to load only
        /// once.
        /// </summary>
        private readonly HashSet<string> _requestedSounds;

        private AudioSource _defaultSource;

        public SoundManager(SoundRepository soundRepository, IResourceManager resourceManager)
        {
            _soundRepository = soundRepository;
            _resourceManager = resourceManager;
            _playQueue = new Queue<PlayRequest>();
            _requestedSounds = new HashSet<string>();
        }

        public void SetDefaultAudioSource(AudioSource source)
        {
            _defaultSource = source;
        }

        /// <summary>
        /// Convenience overload with a 0.5 second deadline. A null source is replaced by the
        /// default source, which may itself still be null.
        /// </summary>
        public void PlaySound(string name, AudioSource source = null, bool ignoreAlreadyPlaying = false)
        {
            if (source == null)
            {
                source = _defaultSource;
            }
            PlaySound(name, 0.5f, source, ignoreAlreadyPlaying);
        }

        public void PlaySound(string name, float maxDelay, AudioSource source, bool ignoreAlreadyPlaying)
        {
            // A negative delay would create a request that has already expired, so it is rejected.
            if (maxDelay < 0f)
            {
                throw new ArgumentOutOfRangeException("maxDelay");
            }

            ConditionallyAddRequest(name);

            // The deadline is the current game time plus maxDelay. An unplayed request is dropped
            // once Time.time passes it.
            _playQueue.Enqueue(new PlayRequest{ MaxTime = Time.time + maxDelay, Name = name, Source = source, IgnoreAlreadyPlaying = ignoreAlreadyPlaying });
        }

        private void ConditionallyAddRequest(string name)
        {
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

        public void SetUpdater(IUpdater updater)
        {
            updater.AddUpdatable(this);
        }

        public bool TimedUpdate(float dtime)
        {
            // Only the head is checked for expiry. An expired request behind an unexpired one
            // stays queued until it reaches the front.
            while (_playQueue.Count > 0 && _playQueue.Peek().MaxTime < Time.time)
            {
                _playQueue.Dequeue();
            }

            while (_playQueue.Count > 0)
            {
                var request = _playQueue.Peek();

                // A missing clip leaves the request at the head, and it blocks later requests
                // until its clip loads or it expires.
                if (!_soundRepository.Contains(request.Name))
                {
                    Logger.Log("[Sound] Audioclip not found - \"" + request.Name + "\"", LogLevel.Warning);
                    // The first request that cannot play ends this update; it stays queued until its
                    // clip has loaded or it expires.
                    return true;
                }
                _playQueue.Dequeue();

                var source = request.Source;
                // The request is already dequeued, so a missing or busy source drops it and ends
                // this update.
                if (source == null)
                {
                    Logger.Log("[Sound] Audiosource not found", LogLevel.Warning);
                    return true;
                }

                if (request.Source.isPlaying && !request.IgnoreAlreadyPlaying)
                {
                    Logger.Log("[Sound] Source is already playing", LogLevel.Warning);
                    return true;
                }

                source.clip = _soundRepository.GetEntry(request.Name);
                source.Play();
            }

            // The updater always receives true from this method.
            return true;
        }

        /// <summary>
        /// One queued play: its deadline, clip name, target source and whether it may interrupt a
        /// playing source.
        /// </summary>
        private class PlayRequest
        {
            public float MaxTime;
            public String Name;
            public AudioSource Source;
            public bool IgnoreAlreadyPlaying;
        }
    }
}
