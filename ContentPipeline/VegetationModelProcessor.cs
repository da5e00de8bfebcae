// Processor for the tree, grass and barrel models: every material becomes Effects/Vegetation
// (technique NoInstancing; World, View, Projection, WindTime, and the model's texture as
// "Texture"), which IMap.DrawTrees, DrawGrass and DrawItems drive. The effect is built from its
// GLSL source by GlslEffectProcessor, through GlslMaterialProcessor.
#region Using Statements
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
#endregion

namespace PelteLio.ContentPipeline
{
    [ContentProcessor(DisplayName = "Vegetation Model Processor - PelteLio")]
    public class VegetationModelProcessor : ModelProcessor
    {
        /// <summary>The effect source, relative to the model file.</summary>
        [DefaultValue("../../Effects/Vegetation.glfx")]
        public string EffectFile { get; set; } = "../../Effects/Vegetation.glfx";

        protected override MaterialContent ConvertMaterial(MaterialContent material, ContentProcessorContext context)
        {
            EffectMaterialContent effectMaterial = new EffectMaterialContent();
            effectMaterial.Name = material.Name;
            effectMaterial.Identity = material.Identity;
            effectMaterial.Effect = new ExternalReference<EffectContent>(EffectFile, material.Identity);

            // The imported material's texture is already under the key "Texture".
            foreach (KeyValuePair<string, ExternalReference<TextureContent>> texture in material.Textures)
                effectMaterial.Textures.Add(texture.Key, texture.Value);

            OpaqueDataDictionary parameters = new OpaqueDataDictionary();
            parameters.Add("ColorKeyColor", ColorKeyColor);
            parameters.Add("ColorKeyEnabled", ColorKeyEnabled);
            parameters.Add("GenerateMipmaps", GenerateMipmaps);
            parameters.Add("PremultiplyTextureAlpha", PremultiplyTextureAlpha);
            parameters.Add("ResizeTexturesToPowerOfTwo", ResizeTexturesToPowerOfTwo);
            parameters.Add("TextureFormat", TextureFormat);

            return context.Convert<MaterialContent, MaterialContent>(effectMaterial, "GlslMaterialProcessor", parameters);
        }
    }
}
