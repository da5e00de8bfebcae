// The sky at build time, made by SkyProcessor and written by SkyWriter.
#region Using Statements
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
#endregion

namespace PelteLio.ContentPipeline
{
    public class SkyContent
    {
        /// <summary>A closed cylinder of unit radius, from y -1 to 1.</summary>
        public ModelContent Model;

        public TextureContent Texture;
    }
}
