/*
 * Adds nothing; it forwards its placement to the Structure constructor.
 */
using Microsoft.Xna.Framework;

namespace PelteLio
{
    public class Vegetation : Structure
    {
        public Vegetation(Vector3 position, Vector3 rotation, float scale) : base(position, rotation, scale){}
    }
}
