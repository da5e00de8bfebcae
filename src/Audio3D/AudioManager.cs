using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace Audio3D
{
    // SKELETON: to be written.
    public class AudioManager : IDisposable
    {
        public Microsoft.Xna.Framework.Audio.AudioListener listener = new Microsoft.Xna.Framework.Audio.AudioListener();
        public AudioManager(ContentManager content, float distanceScale, float dopplerScale) { }
        public void Play3DSound(string soundName, bool isLooped, IAudioEmitter emitter) { }
        public void Update(GameTime gameTime) { }
        public void Dispose() { Dispose(true); }
        public void Dispose(bool disposing) { }
    }
}
