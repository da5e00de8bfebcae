// Processor for the skinned soldier models: stores SkinnedModelLibrary.SkinningData (clips by
// name, bind pose, inverse bind pose, skeleton hierarchy, bone indices by name) in the model's
// Tag and gives every mesh SkinnedEffect. The Tag is written by MonoGame's reflective writer
// ([ContentSerializer] on the SkinnedModelLibrary types), read back by its reflective reader.
#region Using Statements
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModelLibrary;
#endregion

namespace PelteLio.ContentPipeline
{
    [ContentProcessor(DisplayName = "Skinned Model Processor - PelteLio")]
    public class SkinnedModelProcessor : ModelProcessor
    {
        [DefaultValue(MaterialProcessorDefaultEffect.SkinnedEffect)]
        public override MaterialProcessorDefaultEffect DefaultEffect
        {
            get { return MaterialProcessorDefaultEffect.SkinnedEffect; }
            set { }
        }

        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            BoneContent skeleton = MeshHelper.FindSkeleton(input);
            if (skeleton == null)
                throw new InvalidContentException("Input skeleton not found.", input.Identity);

            // The bones are posed in model space, so the meshes are moved there too.
            FlattenTransforms(input, skeleton);

            IList<BoneContent> bones = MeshHelper.FlattenSkeleton(skeleton);
            if (bones.Count > SkinnedEffect.MaxBones)
                throw new InvalidContentException(string.Format(
                    "Skeleton has {0} bones, but the maximum supported is {1}.",
                    bones.Count, SkinnedEffect.MaxBones), input.Identity);

            List<Matrix> bindPose = new List<Matrix>();
            List<Matrix> inverseBindPose = new List<Matrix>();
            List<int> skeletonHierarchy = new List<int>();
            Dictionary<string, int> boneIndices = new Dictionary<string, int>();

            foreach (BoneContent bone in bones)
            {
                bindPose.Add(bone.Transform);
                inverseBindPose.Add(Matrix.Invert(bone.AbsoluteTransform));
                skeletonHierarchy.Add(bones.IndexOf(bone.Parent as BoneContent));
                boneIndices.Add(bone.Name, boneIndices.Count);
            }

            Dictionary<string, AnimationClip> animationClips = new Dictionary<string, AnimationClip>();
            foreach (KeyValuePair<string, AnimationContent> animation in skeleton.Animations)
                animationClips.Add(animation.Key, ProcessAnimation(animation.Value, boneIndices));

            ModelContent model = base.Process(input, context);

            model.Tag = new SkinningData(animationClips, bindPose, inverseBindPose,
                                         skeletonHierarchy, boneIndices);
            return model;
        }

        /// <summary>
        /// The keyframes of every channel in one list, sorted by time, as AnimationPlayer plays them.
        /// </summary>
        static AnimationClip ProcessAnimation(AnimationContent animation, Dictionary<string, int> boneIndices)
        {
            List<Keyframe> keyframes = new List<Keyframe>();

            foreach (KeyValuePair<string, AnimationChannel> channel in animation.Channels)
            {
                int boneIndex;
                if (!boneIndices.TryGetValue(channel.Key, out boneIndex))
                    throw new InvalidContentException(string.Format(
                        "Found animation for bone '{0}', which is not part of the skeleton.", channel.Key));

                foreach (AnimationKeyframe keyframe in channel.Value)
                    keyframes.Add(new Keyframe(boneIndex, keyframe.Time, keyframe.Transform));
            }

            // A stable sort keeps the bone order within one time.
            keyframes = keyframes.OrderBy(keyframe => keyframe.Time).ToList();

            if (keyframes.Count == 0 || animation.Duration <= TimeSpan.Zero)
                throw new InvalidContentException("Animation '" + animation.Name + "' has no keyframes.");

            return new AnimationClip(animation.Duration, keyframes);
        }

        /// <summary>
        /// Bakes the transforms of everything that is not part of the skeleton into its geometry.
        /// </summary>
        static void FlattenTransforms(NodeContent node, BoneContent skeleton)
        {
            foreach (NodeContent child in node.Children)
            {
                if (child == skeleton)
                    continue;

                MeshHelper.TransformScene(child, child.Transform);
                child.Transform = Matrix.Identity;

                FlattenTransforms(child, skeleton);
            }
        }
    }
}
