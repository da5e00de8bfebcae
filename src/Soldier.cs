using Microsoft.Xna.Framework;

namespace PelteLio
{
    /// <summary>
    /// Keeps the soldier model tied to the camera and holds the animation clip and rotation used by
    /// the skinned model.
    /// </summary>
    public class Soldier
    {
        /// <summary>
        /// A byte, so clip indices run from 0 to 255; clip 2 plays until StartClip is called.
        /// </summary>
        public byte clipNumber = 2; // Defines which animation the skinned model will play as

        public Matrix rotationMatrix; // Model rotation
        public Vector3 position; // Model position
        public Quaternion rotationQuaternion; // Model quaternion

        public Soldier(Vector3 position) 
        {
            this.position = position; // Initialize model position

            rotationMatrix = Matrix.Identity; // Set model rotation to identity

            // Keep the quaternion in sync with rotationMatrix, because the animation reads the
            // quaternion.
            rotationQuaternion = Quaternion.CreateFromRotationMatrix(rotationMatrix); // Create model quaternion for animation
        }

        /// <summary>
        /// This function allows the object to change its animation clip.
        /// </summary>
        /// <param name="clipNumber"></param>
        public void StartClip(byte clipNumber)
        {
            // The value is not checked here, so it has to be a valid clip index for the loaded
            // model.
            this.clipNumber = clipNumber;
        }

        /// <summary>
        /// Here we update the rotation and position of the model
        /// </summary>
        /// <param name="cameraPosition"></param>
        /// <param name="turnAmount"></param>
        /// <param name="cameraDirection"></param>
        public void UpdateSoldierPositionRotation(Vector3 cameraPosition, float turnAmount, Vector3 cameraDirection)
        {
            // Rotations add up from frame to frame, so turnAmount is a change per call in radians,
            // not an absolute heading.
            rotationMatrix *= Matrix.CreateRotationY(turnAmount);

            // The model sits one direction vector away from the camera; for a unit direction
            // that is 1 unit in front.
            position = cameraPosition + cameraDirection;

            // Rebuilt every call because the matrix was just rotated.
            rotationQuaternion = Quaternion.CreateFromRotationMatrix(rotationMatrix); // Create model quaternion for animation
        }
    }
}
