using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Audio3D
{
    /// <summary>
    /// Plays sounds in 3D at their emitters, heard from listener. Each playing sound follows its
    /// emitter until it ends.
    /// </summary>
    public class AudioManager : IDisposable
    {
        #region Fields

        /// <summary>
        /// Every sound the game plays, loaded from "Sounds/" with these names.
        /// </summary>
        private static readonly string[] soundNames =
        {
            "summer", "choke", "footstep0", "footstep1", "fire", "barrelCollection",
        };

        /// <summary>
        /// Where the sounds are heard from; the game moves it with the camera.
        /// </summary>
        public AudioListener listener = new AudioListener();

        private Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>();

        /// <summary>
        /// A sound that is playing and the emitter it is played from.
        /// </summary>
        private class ActiveSound
        {
            public SoundEffectInstance instance;
            public IAudioEmitter emitter;
        }

        private List<ActiveSound> activeSounds = new List<ActiveSound>();

        private AudioEmitter emitter = new AudioEmitter();

        #endregion

        #region Initialization

        /// <param name="distanceScale">World units that count as one unit of distance for the attenuation.</param>
        /// <param name="dopplerScale">How strongly movement shifts the pitch.</param>
        public AudioManager(ContentManager content, float distanceScale, float dopplerScale)
        {
            SoundEffect.DistanceScale = distanceScale;
            SoundEffect.DopplerScale = dopplerScale;

            foreach (string soundName in soundNames)
                soundEffects.Add(soundName, content.Load<SoundEffect>("Sounds/" + soundName));
        }

        #endregion

        #region Play and Update

        /// <summary>
        /// The number of sounds playing.
        /// </summary>
        public int ActiveSoundCount
        {
            get { return activeSounds.Count; }
        }

        /// <summary>
        /// Starts the named sound at the emitter; a looped sound plays until the manager is disposed.
        /// </summary>
        public void Play3DSound(string soundName, bool isLooped, IAudioEmitter emitter)
        {
            ActiveSound activeSound = new ActiveSound();
            activeSound.instance = soundEffects[soundName].CreateInstance();
            activeSound.instance.IsLooped = isLooped;
            activeSound.emitter = emitter;

            Apply3D(activeSound);
            activeSound.instance.Play();

            activeSounds.Add(activeSound);
        }

        /// <summary>
        /// Drops the sounds that have ended and moves the others to where their emitters are now.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            for (int i = activeSounds.Count - 1; i >= 0; i--)
            {
                if (activeSounds[i].instance.State == SoundState.Stopped)
                {
                    activeSounds[i].instance.Dispose();
                    activeSounds.RemoveAt(i);
                }
                else
                {
                    Apply3D(activeSounds[i]);
                }
            }
        }

        private void Apply3D(ActiveSound activeSound)
        {
            emitter.Position = activeSound.emitter.Position;
            emitter.Forward = activeSound.emitter.Forward;
            emitter.Up = activeSound.emitter.Up;
            emitter.Velocity = activeSound.emitter.Velocity;

            activeSound.instance.Apply3D(listener, emitter);
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops and frees every playing sound; the sound effects belong to the content manager.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (ActiveSound activeSound in activeSounds)
                    activeSound.instance.Dispose();

                activeSounds.Clear();
            }
        }

        #endregion
    }
}
