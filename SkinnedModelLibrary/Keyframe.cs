#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
#endregion

namespace SkinnedModelLibrary
{
    /// <summary>
    /// The position of one bone at one time of an animation.
    /// </summary>
    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        private Keyframe()
        {
        }

        /// <summary>Index of the bone this keyframe moves.</summary>
        [ContentSerializer]
        public int Bone { get; private set; }

        /// <summary>Time from the start of the clip.</summary>
        [ContentSerializer]
        public TimeSpan Time { get; private set; }

        /// <summary>Bone transform relative to its parent.</summary>
        [ContentSerializer]
        public Matrix Transform { get; private set; }
    }
}
