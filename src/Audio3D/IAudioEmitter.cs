using Microsoft.Xna.Framework;

namespace Audio3D
{
    /// <summary>
    /// Anything a 3D sound can be played from: the AudioManager reads where it is and how it
    /// moves every frame while its sound plays.
    /// </summary>
    public interface IAudioEmitter
    {
        Vector3 Position { get; }
        Vector3 Forward { get; }
        Vector3 Up { get; }
        Vector3 Velocity { get; }
    }
}
