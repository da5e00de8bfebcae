// Writes SkyContent for PelteLio.SkyReader: the model, then the texture.
#region Using Statements
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
#endregion

namespace PelteLio.ContentPipeline
{
    /// <summary>
    /// Serializes a SkyContent into compiled content and names the run-time reader and type that
    /// load it back.
    /// </summary>
    [ContentTypeWriter]
    public class SkyWriter : ContentTypeWriter<SkyContent>
    {
        protected override void Write(ContentWriter output, SkyContent value)
        {
            // The run-time reader must read the model and texture back in this same order, or it
            // misreads the stream.
            output.WriteObject(value.Model);
            output.WriteObject(value.Texture);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            // Assembly-qualified names, type then assembly; targetPlatform is ignored, so every
            // platform gets the same ones.
            return "PelteLio.SkyReader, PelteLio";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "PelteLio.Sky, PelteLio";
        }
    }
}
