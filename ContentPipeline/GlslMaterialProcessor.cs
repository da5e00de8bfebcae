// Material processor whose effects are built from GLSL sources by GlslEffectProcessor (the
// built-in one would call the HLSL compiler, which cannot run here).
#region Using Statements
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
#endregion

namespace PelteLio.ContentPipeline
{
    [ContentProcessor(DisplayName = "GLSL Material Processor - PelteLio")]
    public class GlslMaterialProcessor : MaterialProcessor
    {
        protected override ExternalReference<CompiledEffectContent> BuildEffect(ExternalReference<EffectContent> effect, ContentProcessorContext context)
        {
            return context.BuildAsset<EffectContent, CompiledEffectContent>(effect, "GlslEffectProcessor", null, "EffectImporter", null);
        }
    }
}
