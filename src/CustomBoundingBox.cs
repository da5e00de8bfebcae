/*
 * Pairs a name string with an XNA axis-aligned BoundingBox, and lets both be read and replaced
 * through plain properties that make no checks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelteLio
{
    public class CustomBoundingBox
    {
        private string _name;
        private BoundingBox _boundingBox;

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public BoundingBox boundingBox
        {
            get { return _boundingBox; }
            set { _boundingBox = value; }
        }

        /// <summary>
        /// Assigns through the properties, so either value is taken as given, including a null
        /// name.
        /// </summary>
        public CustomBoundingBox(string name, BoundingBox boundingBox)
        {
            this.name = name;
            this.boundingBox = boundingBox;
        }
    }
}
