// The model importer of the project: reads every model of the game from glTF (.gltf text with
// its buffers embedded as base64 or in a .bin beside it) through SharpGLTF, because the built-in
// importers (Assimp) cannot run on these machines. Gives NodeContent/MeshContent with positions,
// normals, texture coordinates and skin weights, BoneContent for the skin joints, and the glTF
// animations by name on the skeleton root, ready for ModelProcessor and its subclasses.
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using SharpGLTF.Schema2;
using GltfChannel = SharpGLTF.Schema2.AnimationChannel;
using XnaChannel = Microsoft.Xna.Framework.Content.Pipeline.Graphics.AnimationChannel;
#endregion

namespace PelteLio.ContentPipeline
{
    /// <summary>
    /// Imports a glTF model. A material's colour is its base colour factor; a texture is named by
    /// the material's extras, { "texture": "file.bmp" } relative to the model, since glTF images
    /// may only be PNG or JPEG and the pipeline here reads BMP only.
    /// </summary>
    [ContentImporter(".gltf", ".glb", DisplayName = "glTF Importer - PelteLio", DefaultProcessor = "ModelProcessor")]
    public class GltfImporter : ContentImporter<NodeContent>
    {
        ContentIdentity identity;
        HashSet<Node> joints;
        Dictionary<Material, MaterialContent> materials;

        public override NodeContent Import(string filename, ContentImporterContext context)
        {
            identity = new ContentIdentity(filename, "GltfImporter");
            ModelRoot gltf = ModelRoot.Load(filename);

            // A change to a .bin beside the model rebuilds it too.
            foreach (string satellite in ModelRoot.GetSatellitePaths(filename))
                context.AddDependency(Path.Combine(Path.GetDirectoryName(filename), satellite));

            joints = new HashSet<Node>(gltf.LogicalSkins.SelectMany(skin => skin.Joints));
            materials = new Dictionary<Material, MaterialContent>();

            NodeContent root = new NodeContent();
            root.Name = Path.GetFileNameWithoutExtension(filename);
            root.Identity = identity;

            foreach (Node node in gltf.DefaultScene.VisualChildren)
                root.Children.Add(ImportNode(node));

            // The clips hang on the skeleton root, where the skinned model processor looks.
            BoneContent skeleton = MeshHelper.FindSkeleton(root);
            foreach (Animation animation in gltf.LogicalAnimations)
            {
                if (skeleton == null)
                    throw new InvalidContentException("Animations need a skinned skeleton.", identity);
                skeleton.Animations.Add(animation.Name, ImportAnimation(animation));
            }

            return root;
        }

        /// <summary>
        /// A joint becomes a BoneContent, a node with a mesh a MeshContent, any other a NodeContent.
        /// </summary>
        NodeContent ImportNode(Node node)
        {
            NodeContent content;
            if (joints.Contains(node))
                content = new BoneContent();
            else if (node.Mesh != null)
                content = ImportMesh(node);
            else
                content = new NodeContent();

            content.Name = node.Name;
            content.Identity = identity;
            content.Transform = ToXna(node.LocalMatrix);

            foreach (Node child in node.VisualChildren)
                content.Children.Add(ImportNode(child));

            return content;
        }

        MeshContent ImportMesh(Node node)
        {
            MeshContent mesh = new MeshContent();

            foreach (MeshPrimitive primitive in node.Mesh.Primitives)
            {
                int firstPosition = mesh.Positions.Count;
                foreach (System.Numerics.Vector3 p in primitive.GetVertexAccessor("POSITION").AsVector3Array())
                    mesh.Positions.Add(new Vector3(p.X, p.Y, p.Z));
                int count = mesh.Positions.Count - firstPosition;

                GeometryContent geometry = new GeometryContent();
                geometry.Identity = identity;
                geometry.Material = ImportMaterial(primitive.Material);
                geometry.Vertices.AddRange(Enumerable.Range(firstPosition, count));

                // glTF fronts are counter-clockwise, XNA's clockwise.
                foreach (var (a, b, c) in primitive.GetTriangleIndices())
                {
                    geometry.Indices.Add(a);
                    geometry.Indices.Add(c);
                    geometry.Indices.Add(b);
                }

                Accessor normals = primitive.GetVertexAccessor("NORMAL");
                if (normals != null)
                    geometry.Vertices.Channels.Add(VertexChannelNames.Normal(0),
                        normals.AsVector3Array().Select(n => new Vector3(n.X, n.Y, n.Z)));

                Accessor uvs = primitive.GetVertexAccessor("TEXCOORD_0");
                if (uvs != null)
                    geometry.Vertices.Channels.Add(VertexChannelNames.TextureCoordinate(0),
                        uvs.AsVector2Array().Select(uv => new Vector2(uv.X, uv.Y)));

                Accessor jointIndices = primitive.GetVertexAccessor("JOINTS_0");
                if (jointIndices != null && node.Skin != null)
                {
                    var indices = jointIndices.AsVector4Array();
                    var weights = primitive.GetVertexAccessor("WEIGHTS_0").AsVector4Array();
                    BoneWeightCollection[] boneWeights = new BoneWeightCollection[count];
                    for (int i = 0; i < count; i++)
                    {
                        boneWeights[i] = new BoneWeightCollection();
                        for (int k = 0; k < 4; k++)
                        {
                            float weight = Component(weights[i], k);
                            if (weight > 0)
                                boneWeights[i].Add(new BoneWeight(
                                    node.Skin.Joints[(int)Component(indices[i], k)].Name, weight));
                        }
                    }
                    geometry.Vertices.Channels.Add(VertexChannelNames.Weights(0), boneWeights);
                }

                mesh.Geometry.Add(geometry);
            }

            return mesh;
        }

        MaterialContent ImportMaterial(Material material)
        {
            if (material == null)
                return new BasicMaterialContent();

            MaterialContent content;
            if (materials.TryGetValue(material, out content))
                return content;

            BasicMaterialContent basic = new BasicMaterialContent();
            basic.Name = material.Name;
            basic.Identity = identity;

            MaterialChannel? baseColor = material.FindChannel("BaseColor");
            if (baseColor != null)
            {
                System.Numerics.Vector4 color = baseColor.Value.Color;
                basic.DiffuseColor = new Vector3(color.X, color.Y, color.Z);
                basic.Alpha = color.W;
            }

            var texture = material.Extras?["texture"];
            if (texture != null)
                basic.Texture = new ExternalReference<TextureContent>((string)texture, identity);

            materials.Add(material, basic);
            return basic;
        }

        /// <summary>
        /// One keyframe channel per animated node, with the node's whole local transform at every
        /// time that any of its translation, rotation or scale keys has.
        /// </summary>
        AnimationContent ImportAnimation(Animation animation)
        {
            AnimationContent content = new AnimationContent();
            content.Name = animation.Name;
            content.Identity = identity;
            content.Duration = TimeSpan.FromSeconds(animation.Duration);

            foreach (var channels in animation.Channels.GroupBy(channel => channel.TargetNode))
            {
                SortedSet<float> times = new SortedSet<float>();
                foreach (GltfChannel channel in channels)
                {
                    if (channel.TargetNodePath == PropertyPath.rotation)
                        times.UnionWith(channel.GetRotationSampler().GetLinearKeys().Select(key => key.Item1));
                    else if (channel.TargetNodePath == PropertyPath.translation)
                        times.UnionWith(channel.GetTranslationSampler().GetLinearKeys().Select(key => key.Item1));
                    else if (channel.TargetNodePath == PropertyPath.scale)
                        times.UnionWith(channel.GetScaleSampler().GetLinearKeys().Select(key => key.Item1));
                }

                XnaChannel keyframes = new XnaChannel();
                foreach (float time in times)
                    keyframes.Add(new AnimationKeyframe(TimeSpan.FromSeconds(time),
                        ToXna(channels.Key.GetLocalTransform(animation, time).Matrix)));

                content.Channels.Add(channels.Key.Name, keyframes);
            }

            return content;
        }

        static float Component(System.Numerics.Vector4 v, int k)
        {
            return k == 0 ? v.X : k == 1 ? v.Y : k == 2 ? v.Z : v.W;
        }

        /// <summary>
        /// System.Numerics and XNA both use row vectors, so the elements copy across unchanged.
        /// </summary>
        static Matrix ToXna(System.Numerics.Matrix4x4 m)
        {
            return new Matrix(m.M11, m.M12, m.M13, m.M14,
                              m.M21, m.M22, m.M23, m.M24,
                              m.M31, m.M32, m.M33, m.M34,
                              m.M41, m.M42, m.M43, m.M44);
        }
    }
}
