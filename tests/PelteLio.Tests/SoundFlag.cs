using System;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;

namespace PelteLio.Tests
{
    /// <summary>
    /// MonoGame shuts OpenAL down when a game is disposed but keeps its flag saying sound is set
    /// up, so a later game in the same test process could play nothing. Clearing the flag lets the
    /// next sound loaded start OpenAL again.
    /// </summary>
    static class SoundFlag
    {
        public static void Clear()
        {
            FieldInfo systemState = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            systemState.SetValue(null, Enum.ToObject(systemState.FieldType, 0));
        }
    }
}
