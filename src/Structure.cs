/*
 * Base for placed scenery, holding one world matrix.
 */
using Microsoft.Xna.Framework;

namespace PelteLio
{
    public abstract class Structure
    {
        public Matrix world;

        public Structure(Vector3 position, Vector3 rotation, float scale)
        {
            // Scales first, then applies yaw (Y), pitch (X) and roll (Z), then translates.
            world = Matrix.CreateScale(scale) * Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z) * Matrix.CreateTranslation(position);
        }
    }
}
