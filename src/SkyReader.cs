#region Using Statements
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace PelteLio
{
    /// <summary>
    /// Reads the sky asset written by the pipeline's SkyWriter: the model, then the texture.
    /// </summary>
    public class SkyReader : ContentTypeReader<Sky>
    {
        protected override Sky Read(ContentReader input, Sky existingInstance)
        {
            Sky sky = new Sky();
            sky.model = input.ReadObject<Model>();
            sky.texture = input.ReadObject<Texture2D>();
            return sky;
        }
    }
}
