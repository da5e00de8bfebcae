// Stands in for the HLSL effect compiler (EffectProcessor / mgfxc), which cannot run on these
// machines: the game's effects are written as GLSL and this processor packs them into the MGFX
// bytes that MonoGame's OpenGL Effect reads, the GLSL being compiled by the GL driver at run time.
//
// Effect source (.glfx, imported with the built-in EffectImporter, which just reads the text):
//   technique NAME                       one technique ...
//   pass NAME                            ... with one pass
//   TYPE NAME [= v1, v2, ...]            a parameter: float, float2, float3, float4, float4x4 or texture
//   #vertex                              then the GLSL 1.10 vertex shader
//   #fragment                            then the GLSL 1.10 fragment shader
// "//" starts a comment in the header. The shaders use the parameters by name (a matrix is used as
// in HLSL: position * World), textures only in the fragment shader, each texture sampled with
// linear filtering and wrapping. A vertex attribute is named after its VertexElementUsage and
// usage index: "attribute vec4 Position0;", "attribute vec2 TextureCoordinate0;".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;

namespace PelteLio.ContentPipeline
{
    /// <summary>
    /// Packs an effect written as GLSL into an MGFX effect for MonoGame DesktopGL.
    /// </summary>
    [ContentProcessor(DisplayName = "GLSL Effect - PelteLio")]
    public class GlslEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        #region Fields

        // A parameter of the effect source: its type name, its default values and the first vec4
        // register it takes in the vertex and fragment constant buffers (-1 where not used).
        class Parameter
        {
            public string type;
            public string name;
            public float[] values;
            public int[] register = { -1, -1 };
            public int textureSlot = -1;
        }

        // float* and float4x4 parameters: class, rows, columns.
        static readonly Dictionary<string, int[]> numericTypes = new Dictionary<string, int[]>
        {
            { "float", new[] { (int)EffectParameterClass.Scalar, 1, 1 } },
            { "float2", new[] { (int)EffectParameterClass.Vector, 1, 2 } },
            { "float3", new[] { (int)EffectParameterClass.Vector, 1, 3 } },
            { "float4", new[] { (int)EffectParameterClass.Vector, 1, 4 } },
            { "float4x4", new[] { (int)EffectParameterClass.Matrix, 4, 4 } },
        };

        static readonly string[] swizzles = { ".x", ".xy", ".xyz", "" };
        static readonly string[] uniformNames = { "vs_uniforms_vec4", "ps_uniforms_vec4" };

        // Undoes what the GL driver cannot know about XNA's conventions: MonoGame's posFixup flips
        // y when drawing into a render target, and XNA's clip depth 0..w becomes GL's -w..w.
        const string vertexEnd = "\n#undef main\nuniform vec4 posFixup;\nvoid main()\n{\n\tuser_main();\n" +
            "\tgl_Position.y = gl_Position.y * posFixup.y;\n\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
            "\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n";

        #endregion

        #region Processing

        /// <summary>
        /// Parses the effect source and writes the MGFX bytes.
        /// </summary>
        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            string technique = null, pass = "P0";
            List<Parameter> parameters = new List<Parameter>();
            string[] parts = Regex.Split(input.EffectCode, @"^[ \t]*#(?:vertex|fragment)[ \t]*\r?$", RegexOptions.Multiline);
            if (parts.Length != 3)
                throw new InvalidContentException("The effect needs a #vertex and then a #fragment section.", input.Identity);

            foreach (string line in parts[0].Split('\n'))
            {
                string[] words = line.Split(new[] { "//" }, StringSplitOptions.None)[0]
                    .Split(new[] { ' ', '\t', '\r', '=', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words.Length == 2 && words[0] == "technique")
                    technique = words[1];
                else if (words.Length == 2 && words[0] == "pass")
                    pass = words[1];
                else if (words.Length >= 2 && (words[0] == "texture" || numericTypes.ContainsKey(words[0])))
                {
                    Parameter parameter = new Parameter { type = words[0], name = words[1] };
                    if (words[0] != "texture")
                    {
                        int[] shape = numericTypes[words[0]];
                        parameter.values = new float[shape[1] * shape[2]];
                        for (int i = 2; i < words.Length && i - 2 < parameter.values.Length; i++)
                            parameter.values[i - 2] = float.Parse(words[i], CultureInfo.InvariantCulture);
                    }
                    parameters.Add(parameter);
                }
                else
                    throw new InvalidContentException("Cannot read effect line: " + line.Trim(), input.Identity);
            }
            if (technique == null)
                throw new InvalidContentException("The effect names no technique.", input.Identity);

            string[] shaders = { parts[1], parts[2] };
            string[] glsl = new string[2];
            int[] registers = new int[2];
            int textureSlots = 0;
            for (int stage = 0; stage < 2; stage++)
            {
                StringBuilder prelude = new StringBuilder();
                foreach (Parameter parameter in parameters)
                {
                    if (!Regex.IsMatch(shaders[stage], @"\b" + parameter.name + @"\b"))
                        continue;
                    if (parameter.type == "texture")
                    {
                        if (stage == 0)
                            throw new InvalidContentException("Texture " + parameter.name + " used in the vertex shader.", input.Identity);
                        prelude.Append("uniform sampler2D " + parameter.name + ";\n");
                        parameter.textureSlot = textureSlots++;
                        continue;
                    }
                    int rows = numericTypes[parameter.type][1];
                    parameter.register[stage] = registers[stage];
                    registers[stage] += rows;
                    string register = uniformNames[stage] + "[" + parameter.register[stage] + "]";
                    if (rows == 4)
                        prelude.AppendFormat("#define {0} mat4({1}[{2}], {1}[{3}], {1}[{4}], {1}[{5}])\n", parameter.name,
                            uniformNames[stage], parameter.register[stage], parameter.register[stage] + 1,
                            parameter.register[stage] + 2, parameter.register[stage] + 3);
                    else
                        prelude.Append("#define " + parameter.name + " " + register + swizzles[parameter.values.Length - 1] + "\n");
                }
                if (registers[stage] > 0)
                    prelude.Insert(0, "uniform vec4 " + uniformNames[stage] + "[" + registers[stage] + "];\n");
                glsl[stage] = stage == 0
                    ? prelude + "#define main user_main\n" + shaders[0] + vertexEnd
                    : prelude + shaders[1];
            }

            return new CompiledEffectContent(WriteMgfx(technique, pass, parameters, glsl, registers));
        }

        #endregion

        #region MGFX writing

        /// <summary>
        /// Writes the MGFX layout that MonoGame 3.8 DesktopGL reads (version 10, OpenGL profile).
        /// </summary>
        static byte[] WriteMgfx(string technique, string pass, List<Parameter> parameters, string[] glsl, int[] registers)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body);

            // Constant buffers: the vertex one, then the fragment one, each only if used.
            List<int> cbufferStages = new List<int>();
            for (int stage = 0; stage < 2; stage++)
                if (registers[stage] > 0)
                    cbufferStages.Add(stage);
            writer.Write(cbufferStages.Count);
            foreach (int stage in cbufferStages)
            {
                writer.Write(uniformNames[stage]);
                writer.Write((short)(registers[stage] * 16));
                List<int> members = parameters.FindAll(p => p.register[stage] >= 0).ConvertAll(p => parameters.IndexOf(p));
                writer.Write(members.Count);
                foreach (int index in members)
                {
                    writer.Write(index);
                    writer.Write((ushort)(parameters[index].register[stage] * 16));
                }
            }

            // Shaders: 0 is the vertex shader, 1 the fragment shader.
            writer.Write(2);
            for (int stage = 0; stage < 2; stage++)
            {
                writer.Write(stage == 0);
                byte[] code = Encoding.ASCII.GetBytes(glsl[stage]);
                writer.Write(code.Length);
                writer.Write(code);

                List<Parameter> samplers = parameters.FindAll(p => stage == 1 && p.textureSlot >= 0);
                writer.Write((byte)samplers.Count);
                foreach (Parameter sampler in samplers)
                {
                    writer.Write((byte)0);                              // Sampler2D
                    writer.Write((byte)sampler.textureSlot);            // texture slot
                    writer.Write((byte)sampler.textureSlot);            // sampler slot
                    writer.Write(true);                                 // own state: linear, wrapping
                    writer.Write(new[] { (byte)TextureAddressMode.Wrap, (byte)TextureAddressMode.Wrap, (byte)TextureAddressMode.Wrap, (byte)0, (byte)0, (byte)0, (byte)0 });
                    writer.Write((byte)TextureFilter.Linear);
                    writer.Write(4);                                    // max anisotropy
                    writer.Write(0);                                    // max mip level
                    writer.Write(0f);                                   // mip level of detail bias
                    writer.Write(sampler.name);
                    writer.Write((byte)parameters.IndexOf(sampler));
                }

                writer.Write((byte)(cbufferStages.Contains(stage) ? 1 : 0));
                if (cbufferStages.Contains(stage))
                    writer.Write((byte)cbufferStages.IndexOf(stage));

                List<Match> attributes = new List<Match>(Regex.Matches(glsl[0],
                    @"^\s*attribute\s+\w+\s+([A-Za-z]+)(\d+)\s*;", RegexOptions.Multiline));
                if (stage == 1)
                    attributes.Clear();
                writer.Write((byte)attributes.Count);
                foreach (Match attribute in attributes)
                {
                    writer.Write(attribute.Groups[1].Value + attribute.Groups[2].Value);
                    writer.Write((byte)Enum.Parse<VertexElementUsage>(attribute.Groups[1].Value));
                    writer.Write(byte.Parse(attribute.Groups[2].Value));
                    writer.Write((short)0);
                }
            }

            writer.Write(parameters.Count);
            foreach (Parameter parameter in parameters)
            {
                bool texture = parameter.type == "texture";
                int[] shape = texture ? new[] { (int)EffectParameterClass.Object, 0, 0 } : numericTypes[parameter.type];
                writer.Write((byte)shape[0]);
                writer.Write((byte)(texture ? EffectParameterType.Texture2D : EffectParameterType.Single));
                writer.Write(parameter.name);
                writer.Write("");                                       // semantic
                writer.Write(0);                                        // annotations
                writer.Write((byte)shape[1]);
                writer.Write((byte)shape[2]);
                writer.Write(0);                                        // elements
                writer.Write(0);                                        // struct members
                if (!texture)
                    foreach (float value in parameter.values)
                        writer.Write(value);
            }

            writer.Write(1);                                            // techniques
            writer.Write(technique);
            writer.Write(0);
            writer.Write(1);                                            // passes
            writer.Write(pass);
            writer.Write(0);
            writer.Write(0);                                            // vertex shader index
            writer.Write(1);                                            // pixel shader index
            writer.Write(false);                                        // blend, depth and rasterizer
            writer.Write(false);                                        // states are left as the
            writer.Write(false);                                        // device has them
            writer.Write(0x5846474D);
            writer.Flush();

            // The effect key, by which MonoGame caches effects, is a hash of everything else.
            byte[] bytes = body.ToArray();
            uint key = 2166136261;
            foreach (byte b in bytes)
                key = (key ^ b) * 16777619;
            MemoryStream result = new MemoryStream();
            BinaryWriter header = new BinaryWriter(result);
            header.Write(0x5846474D);                                   // "MGFX"
            header.Write((byte)10);
            header.Write((byte)0);                                      // OpenGL
            header.Write((int)key);
            header.Write(bytes);
            header.Flush();
            return result.ToArray();
        }

        #endregion
    }
}
