/*
 * Loads a skinned soldier model chosen by colour, a weapon model and a list of bone-attached
 * collision spheres, and plays the model's skeletal animation through an AnimationPlayer. Each
 * update builds the world matrix from a position and rotation and switches clips when needed. It
 * then advances the pose, overrides the arm bones with fixed rotations (or lays the body flat when
 * dead), computes world and skin transforms, and moves the collision spheres onto their bones.
 * Drawing reuses the transforms from the last update for both the skinned mesh and the weapon
 * attached to the right index-finger bone, so an update must come before the first draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using SkinnedModelLibrary;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;


namespace PelteLio
{
    public class SimpleSoldier
    {
        Model soldierModel;
        /// <summary>
        /// Name of the clip now playing; each update compares against it so StartClip is called
        /// only when the requested clip differs.
        /// </summary>
        public string clipName = "Take 002";
        Model weapon;

        SkinnedSphere[] skinnedSpheresXML;
        /// <summary>
        /// One world-space sphere per entry of the loaded sphere list, in the same order, refreshed
        /// at the end of every update.
        /// </summary>
        public BoundingSphere[] boundingSpheres;

        AnimationPlayer animationPlayer;
        SkinningData skinningData;
        public AnimationClip clip;

        Matrix[] boneTransforms;
        public Matrix soldierWorld;


        // soldier position, direction and rotationMatrix
        public Vector3 position;
        public Vector3 direction;
        public Matrix rotationMatrix;


        public SimpleSoldier(ContentManager contentManager, Vector3 position, Vector3 direction, string redOrBlackSoldier)
        {
            soldierModel = contentManager.Load<Model>("Models/" + redOrBlackSoldier + "Soldier/" + redOrBlackSoldier + "-soldier");
            weapon = contentManager.Load<Model>("Models/SoldierResources/weapon");

            this.position = position;
            this.direction = direction;
            this.direction.Normalize();
            this.rotationMatrix = Matrix.Identity;

            // Translation only; every update replaces it with rotation times translation.
            soldierWorld = Matrix.CreateTranslation(this.position);

            // Look up our custom skinning information.
            skinningData = soldierModel.Tag as SkinningData;

            // The model must carry SkinningData in its Tag; without it construction stops here
            // with an exception.
            if (skinningData == null) throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // Create an array to hold the transform for each bone in the skeleton.
            boneTransforms = new Matrix[skinningData.BindPose.Count];

            animationPlayer = new AnimationPlayer(skinningData);

            clip = skinningData.AnimationClips[clipName];

            animationPlayer.StartClip(clip);

            // init collision detection spheres
            skinnedSpheresXML = contentManager.Load<SkinnedSphere[]>("Models/SoldierResources/collisionSpheres");

            // Sized to match the loaded list but left at default values until
            // UpdateBoundingSpheres first runs.
            boundingSpheres = new BoundingSphere[skinnedSpheresXML.Length];

        }

        public void UpdateSimpleSoldier(GameTime gameTime, Vector3 position, Quaternion rotation, byte clipNumber)
        {
            soldierWorld = Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(position);
            string runOrWalk = "Unknown";
            // clipNumber 1 maps to "Take 001" and 2 to "Take 002"; any other value maps to the
            // name "Unknown".
            if (clipNumber == 1)
                runOrWalk = "Take 001";
            else if (clipNumber == 2)
                runOrWalk = "Take 002";
            if (clipName != runOrWalk)
            {
                clipName = runOrWalk;
                clip = skinningData.AnimationClips[clipName];
                animationPlayer.StartClip(clip);
            }

            // A null gameTime advances the pose by zero, giving the current frame without moving
            // time.
            if (gameTime == null)
            {
                animationPlayer.UpdateBoneTransforms(TimeSpan.Zero, true);
            }
            else
            {
                animationPlayer.UpdateBoneTransforms(gameTime.ElapsedGameTime, true);
            }


            // getting the bone transforms of the current pose
            animationPlayer.GetBoneTransforms().CopyTo(boneTransforms, 0);

            float index_R = 4.7f;

            Matrix index_RMat = Matrix.CreateRotationZ(index_R);

            Matrix _R_UpperArmMat = Matrix.CreateRotationY(-0.6f);
            Matrix _L_UpperArmMat = Matrix.CreateRotationY(0.3f);
            Matrix _R_ForearmMat = Matrix.CreateRotationX(-1.9f);

            int R_UpperArmIndex = skinningData.BoneIndices["R_UpperArm"];
            int R_ForearmIndex = skinningData.BoneIndices["R_Forearm"];
            int L_UpperArmIndex = skinningData.BoneIndices["L_UpperArm"];
            int L_ForearmIndex = skinningData.BoneIndices["L_Forearm"];

            // After the animated pose is copied, fixed rotations are pre-multiplied onto the local
            // transforms of the four arm bones, overriding how the clip holds the arms; they must
            // come before UpdateWorldTransforms to reach the world and skin matrices.
            boneTransforms[R_UpperArmIndex] = _R_UpperArmMat * boneTransforms[R_UpperArmIndex];
            boneTransforms[R_ForearmIndex] = index_RMat * boneTransforms[R_ForearmIndex];

            boneTransforms[L_UpperArmIndex] = _L_UpperArmMat * index_RMat * boneTransforms[L_UpperArmIndex];
            boneTransforms[L_ForearmIndex] = _R_ForearmMat * _L_UpperArmMat * boneTransforms[L_ForearmIndex];


            // Update the animation.
            animationPlayer.UpdateWorldTransforms(soldierWorld, boneTransforms);

            // Update the skin transforms.
            animationPlayer.UpdateSkinTransforms();

            UpdateBoundingSpheres();
        }

        public void UpdateDeadSoldier(GameTime gameTime, Vector3 position, Quaternion rotation)
        {
            // The world matrix is pre-multiplied below by a -90 degree X rotation and a 7-unit
            // lift in model space, so the body lies flat at its own position whichever way it
            // faced, always with the "Take 002" clip.
            soldierWorld = Matrix.CreateFromQuaternion(rotation) * Matrix.CreateTranslation(position);


            if (clipName != "Take 002")
            {
                clipName = "Take 002";
                clip = skinningData.AnimationClips[clipName];
                animationPlayer.StartClip(clip);
            }

            if (gameTime == null)
            {
                animationPlayer.UpdateBoneTransforms(TimeSpan.Zero, true);
            }
            else
            {
                animationPlayer.UpdateBoneTransforms(gameTime.ElapsedGameTime, true);
            }

            // getting the bone transforms of the current pose
            animationPlayer.GetBoneTransforms().CopyTo(boneTransforms, 0);


            // lay the soldier down for the dead pose
            soldierWorld = Matrix.CreateRotationX(-MathHelper.PiOver2) * Matrix.CreateTranslation(new Vector3(0, 7, 0)) * soldierWorld;


            // Update the animation.
            animationPlayer.UpdateWorldTransforms(soldierWorld, boneTransforms);

            // Update the skin transforms.
            animationPlayer.UpdateSkinTransforms();

            UpdateBoundingSpheres();
        }

        private void UpdateBoundingSpheres()
        {
            // Get the world transforms.
            Matrix[] xforms = animationPlayer.GetWorldTransforms();

            for (int i = 0; i < skinnedSpheresXML.Length; ++i)
            {
                SkinnedSphere skinnedSphere = skinnedSpheresXML[i];

                // Each sphere sits on its bone's local X axis at Offset from the bone origin;
                // offset 5 and radius 3 give a radius-3 sphere centred at (5,0,0) in bone space,
                // which the bone's world transform then moves.
                Vector3 center = new Vector3(skinnedSphere.Offset, 0, 0);
                BoundingSphere newBoundingSphere = new BoundingSphere(center, skinnedSphere.Radius);

                int boneIndex = skinningData.BoneIndices[skinnedSphere.BoneName];

                boundingSpheres[i] = newBoundingSphere.Transform(xforms[boneIndex]);
            }
        }

        public void DrawSimpleSoldier(Matrix view, Matrix projection)
        {
            Matrix[] bones = animationPlayer.GetSkinTransforms();

            // Render the skinned mesh.
            foreach (ModelMesh mesh in soldierModel.Meshes)
            {
                // The loop casts each effect to SkinnedEffect, so the soldier model's meshes must
                // use that effect type.
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    // The skin transforms come from the last update call; drawing does not advance
                    // the animation.
                    effect.SetBoneTransforms(bones);
                    effect.View = view;
                    effect.Projection = projection;

                    effect.EnableDefaultLighting();

                    effect.SpecularColor = new Vector3(0.25f);
                    effect.SpecularPower = 16;
                }

                mesh.Draw();
            }

            DrawWeapon(view, projection);
        }

        private void DrawWeapon(Matrix view, Matrix projection)
        {
            // attach weapon to index finger
            int R_Index1Bone = skinningData.BoneIndices["R_Index1"];

            Matrix[] soldierBones = animationPlayer.GetWorldTransforms();

            // Applied left to right to the weapon: turn 180 degrees about Z, tilt -45 degrees
            // about X, scale to 0.4, offset by (1.5, -1.1, 0.9), then follow the finger bone's
            // world transform from the last update.
            Matrix weaponWorldTransform = Matrix.CreateRotationZ(MathHelper.Pi)
                * Matrix.CreateRotationX(-MathHelper.PiOver4)
                * Matrix.CreateScale(.4f)
                * Matrix.CreateTranslation(new Vector3(1.5f, -1.1f, 0.4f + 0.5f)) * soldierBones[R_Index1Bone];

            foreach (ModelMesh mesh in weapon.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = weaponWorldTransform;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.EnableDefaultLighting();
                }
                mesh.Draw();
            }
        }
    }
}
