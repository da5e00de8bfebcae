/*
 * Holds one player's first-person view and state, turning keyboard, gamepad and mouse input into
 * movement, turning, zoom and jumping on each call to PlayerInput. PlayerInput moves
 * cameraPosition first and then settles it against the map's height map and building boxes,
 * falling back to previousCameraPosition, the last accepted spot. It then adds the jump offset and
 * rebuilds the matrices through CreateLookAt. Zoom changes the field of view and turn rates, and
 * ResetZoomValues restores them. The kill, death and team fields are public state that the
 * game-mode logic reads and changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PelteLio;
using Microsoft.Xna.Framework.Net;
using Primitives3D;

namespace PelteLio
{
    public class Camera
    {

        public Matrix view;
        public Matrix projection;
        public Matrix viewProj;
        public Vector3 cameraPosition;
        public Vector3 cameraDirection;
        /// <summary>
        /// Only Y is used, as an offset added to the look target in CreateLookAt; it is clamped
        /// against ±40° in radians (about ±0.70), which tilts a level, unit-length direction by up
        /// to roughly 35°.
        /// </summary>
        public Vector3 cameraLookUpDown;
        public Vector3 cameraUp;
        public float cameraSpeed;
        public MouseState prevMouseState;
        /// <summary>
        /// Last spot accepted after the ground and building checks; it is restored when a move
        /// leaves the height map and is the base for wall push-back.
        /// </summary>
        public Vector3 previousCameraPosition;
        public short numberOfKills = 0;
        public bool isDead = false;
        public byte killedByGamerId = 0;
        public int collectedBarrels = 0;
        public bool isWounded = false;
        public bool isAttacking;

        private ContentManager myContentManager;
        private GraphicsDevice myGraphicsDevice;
        private bool isJumping = false;
        private bool jumpMax = false;
        private bool inBuilding = false;
        private float jumpHeight = 0;
        /// <summary>
        /// Upward step for the first frame of a jump; set back to 4 when a jump ends.
        /// </summary>
        private float jumpVelocity = 4;
        public bool isZooming = false;

        public Soldier playerModel;
        public Weapon playerWeapon;

        private float fieldOfView = MathHelper.ToRadians(60);
        private Vector3 heightOverGround;
        private float turnLeftRightPC, turnUpDownPC;
        private float turnLeftRightXBOX, turnUpDownXBOX;

        public Camera(ContentManager content, Vector3 position, Vector3 direction, Vector3 up, GraphicsDevice graphicsDevice)
        {
            myContentManager = content;
            myGraphicsDevice = graphicsDevice;

            cameraPosition = position;
            cameraDirection = direction;
            cameraLookUpDown = new Vector3(0, 0, 0);
            cameraUp = up;
            cameraSpeed = 4;
            // Eye height: the camera sits 80 units above the surface it stands on, and the soldier
            // model is placed 80 units below the camera.
            heightOverGround = new Vector3(0, 80, 0);
            viewProj = Matrix.Identity;

            previousCameraPosition = cameraPosition;
            // Captured now so that the first PlayerInput measures mouse movement from here.
            prevMouseState = Mouse.GetState();

            CreateLookAt();
            // Sets the starting turn rates, which are otherwise zero; CreateLookAt above already
            // uses the 60° field of view from the field initializer.
            ResetZoomValues();

            playerModel = new Soldier(new Vector3(0.0f, 8000.0f, 0.0f));
            playerWeapon = new Weapon(content);

            Initialize();
        }

        public void Initialize()
        {

        }


        /// <summary>
        /// Movement is applied per call and is not scaled by gameTime: 4 units per call, or 8 while
        /// sprinting.
        /// </summary>
        public void PlayerInput(GameTime gameTime, IMap currentMap, PlayerIndex playerIndex)
        {
            KeyboardState keyState = Keyboard.GetState();
            GamePadState gamePadState = GamePad.GetState(playerIndex, GamePadDeadZone.Circular);
 
            bool isMoving = false;

            if (keyState.IsKeyDown(Keys.LeftShift) || gamePadState.IsButtonDown(Buttons.LeftStick))
            {
                cameraSpeed = 8;
            }
            else
            {
                cameraSpeed = 4;
            }


            // Past the 0.25 threshold, on top of the circular dead zone, any stick tilt moves at
            // the full cameraSpeed.
            if (keyState.IsKeyDown(Keys.W) || gamePadState.ThumbSticks.Left.Y > 0.25f)
            {
                // Any Y in this step is replaced by the ground or floor height below, so only the
                // X and Z of a move last.
                cameraPosition += cameraDirection * cameraSpeed;
                isMoving = true;
            }
            if (keyState.IsKeyDown(Keys.S) || gamePadState.ThumbSticks.Left.Y < -0.25f)
            {
                cameraPosition -= cameraDirection * cameraSpeed;
                isMoving = true;
            }
            if (keyState.IsKeyDown(Keys.A) || gamePadState.ThumbSticks.Left.X < -0.25f)
            {
                // With up (0,1,0) and direction (0,0,-1) the cross product is (-1,0,0), the
                // player's left, so A adds it and D subtracts it.
                Vector3 moveDirection = Vector3.Cross(cameraUp, cameraDirection);
                cameraPosition += moveDirection * cameraSpeed;
                isMoving = true;

            }
            if (keyState.IsKeyDown(Keys.D) || gamePadState.ThumbSticks.Left.X > 0.25f)
            {
                Vector3 moveDirection = Vector3.Cross(cameraUp, cameraDirection);
                cameraPosition -= moveDirection * cameraSpeed;
                isMoving = true;
            }
            if (isMoving)
            {
                playerModel.StartClip(1);
            }
            else
            {
                playerModel.StartClip(2);
            }

            // Skipped while zooming, so the right-stick speed-up cannot overwrite the slow zoom
            // rate.
            if (!isZooming)
            {
                if (gamePadState.IsButtonDown(Buttons.RightStick))
                    turnLeftRightXBOX = MathHelper.ToRadians(4);
                else
                    turnLeftRightXBOX = MathHelper.ToRadians(0.9f);

            }



            if (Mouse.GetState().RightButton == ButtonState.Pressed || gamePadState.IsButtonDown(Buttons.LeftTrigger))
            {
                // isZooming makes this run once per press; on release the else branch restores the
                // normal values.
                if (!isZooming)
                {
                    fieldOfView = MathHelper.ToRadians(10);
                    turnLeftRightPC = MathHelper.ToRadians(0.1f);
                    turnUpDownPC = MathHelper.ToRadians(0.5f);

                    turnLeftRightXBOX = MathHelper.ToRadians(0.1f);
                    turnUpDownXBOX = MathHelper.ToRadians(0.1f);

                    isZooming = true;
                }
            }
            else
            {
                if (isZooming)
                {
                    isZooming = false;
                    ResetZoomValues();
                }
            }

            float turnLeftRight;
            float turnUpDown;

            // Without inversion the stick X is negated: full right at 0.9° gives -0.9°, and a
            // negative angle about cameraUp turns the view right.
            if (!Program.invertedAxisX[(int)playerIndex])
                turnLeftRight = -turnLeftRightXBOX * gamePadState.ThumbSticks.Right.X;
            else
                turnLeftRight = turnLeftRightXBOX * gamePadState.ThumbSticks.Right.X;

            if (!Program.invertedAxisY[(int)playerIndex])
                turnUpDown = -turnUpDownXBOX * gamePadState.ThumbSticks.Right.Y;
            else
                turnUpDown = turnUpDownXBOX * gamePadState.ThumbSticks.Right.Y;

            // The mouse turns like the right stick, turnLeftRightPC and turnUpDownPC per pixel moved.
            MouseState mouseState = Mouse.GetState();
            // Example, not inverted: moving the mouse 10 pixels right at 0.3° per pixel gives -3°,
            // a right turn just like the stick.
            turnLeftRight += (Program.invertedAxisX[(int)playerIndex] ? 1 : -1) * turnLeftRightPC * (mouseState.X - prevMouseState.X);
            // Mouse Y grows downward, so without inversion moving down gives a positive value,
            // which is subtracted from cameraLookUpDown below and lowers the view.
            turnUpDown += (Program.invertedAxisY[(int)playerIndex] ? -1 : 1) * turnUpDownPC * (mouseState.Y - prevMouseState.Y);
            prevMouseState = mouseState;

            // Only yaw rotates cameraDirection; pitch is kept separately in cameraLookUpDown.
            cameraDirection = Vector3.Transform(cameraDirection, Matrix.CreateFromAxisAngle(cameraUp, turnLeftRight));

            // Inside the range the step is applied freely, so one frame can carry the value past
            // ±40°; the next call snaps it back to the limit.
            if (cameraLookUpDown.Y <= MathHelper.ToRadians(40) && cameraLookUpDown.Y >= MathHelper.ToRadians(-40))
                cameraLookUpDown -= new Vector3(0, turnUpDown, 0);
            else if (cameraLookUpDown.Y > MathHelper.ToRadians(40))
                cameraLookUpDown = new Vector3(0, MathHelper.ToRadians(40), 0);
            else if (cameraLookUpDown.Y < MathHelper.ToRadians(-40))
                cameraLookUpDown = new Vector3(0, MathHelper.ToRadians(-40), 0);

            Vector3 newPos = cameraPosition;
            Vector3 normal;



            // Off the height map the whole move is undone, including this frame's horizontal step.
            if (!currentMap.heightMapInfo.IsOnHeightmap(newPos))
            {

                cameraPosition = previousCameraPosition;

            }
            else
            {
                currentMap.heightMapInfo.GetHeightAndNormal(newPos, out newPos.Y, out normal);
                // Tests a 20-by-20 column from the feet to eye level; cameraPosition still carries
                // last frame's jump offset, so subtracting jumpHeight and the 80-unit eye height
                // reaches the feet.
                CustomBoundingBox collisionWithCustomBoundingBox = currentMap.CollisionWithBuildings(new BoundingBox(new Vector3(cameraPosition.X - 10, cameraPosition.Y - heightOverGround.Y - jumpHeight, cameraPosition.Z - 10), new Vector3(cameraPosition.X + 10, cameraPosition.Y, cameraPosition.Z + 10)));

                // "none" means no hit; any other name, even one not handled below, sets inBuilding
                // and so blocks jumping.
                if (collisionWithCustomBoundingBox.name != "none")
                {
                    if (collisionWithCustomBoundingBox.name == "wall")
                    {
                        float pushBackCameraDistance = 1.0f;
                        // Pushes back 1 unit on both X and Z against the move, from the last
                        // accepted spot: moving +X and +Z from (100, 80, 100) gives (99, 80, 99).
                        // previousCameraPosition is left as it is, so repeated hits stay anchored
                        // there.
                        if (previousCameraPosition.X < cameraPosition.X)
                            if (previousCameraPosition.Z < cameraPosition.Z)
                                cameraPosition = previousCameraPosition + new Vector3(-pushBackCameraDistance, 0, -pushBackCameraDistance);
                            else
                                cameraPosition = previousCameraPosition + new Vector3(-pushBackCameraDistance, 0, pushBackCameraDistance);
                        else if (previousCameraPosition.X >= cameraPosition.X)
                            if (previousCameraPosition.Z < cameraPosition.Z)
                                cameraPosition = previousCameraPosition + new Vector3(pushBackCameraDistance, 0, -pushBackCameraDistance);
                            else
                                cameraPosition = previousCameraPosition + new Vector3(pushBackCameraDistance, 0, pushBackCameraDistance);
                    }
                    else if (collisionWithCustomBoundingBox.name == "floor" || collisionWithCustomBoundingBox.name == "roof")
                    {
                        // Stands the player on the top face of the floor or roof box at this
                        // frame's X and Z, and accepts that spot.
                        cameraPosition = new Vector3(newPos.X, collisionWithCustomBoundingBox.boundingBox.Max.Y, newPos.Z) + heightOverGround;
                        previousCameraPosition = cameraPosition;
                    }

                    inBuilding = true;
                }
                else
                {
                    cameraPosition = newPos + heightOverGround;
                    previousCameraPosition = cameraPosition;
                    inBuilding = false;
                }
            }



            if (!isJumping && !inBuilding && (keyState.IsKeyDown(Keys.Space) || gamePadState.IsButtonDown(Buttons.A)))
            {
                isJumping = true;
            }

            // Rising, each step is 0.9 of the last (4, 3.6, 3.24...), so the height approaches 40
            // and passes 30 on about the 14th frame; falling, the step grows 1.11 times per frame
            // until the height reaches zero.
            if (isJumping)
            {
                if (jumpMax)
                {
                    jumpHeight -= jumpVelocity;
                    jumpVelocity *= 1.11f;
                }
                else if (!jumpMax)
                {
                    jumpHeight += jumpVelocity;
                    jumpVelocity *= 0.9f;
                }


                if (jumpHeight >= 30)
                {
                    jumpMax = true;
                }
                else if (jumpHeight <= 0)
                {
                    // Resetting here, before the offset is added below, stops a downward overshoot
                    // from putting the camera under the surface.
                    jumpMax = false;
                    isJumping = false;
                    jumpHeight = 0;
                    jumpVelocity = 4;
                }
            }


            // Added after the ground snap, so the jump is an offset above whatever surface the
            // player stands on.
            cameraPosition += new Vector3(0, jumpHeight, 0);

            // The model is placed at foot level and turned by this frame's change in yaw.
            playerModel.UpdateSoldierPositionRotation(cameraPosition - heightOverGround, turnLeftRight, new Vector3(0, 0, 0));


            // Rebuilt last so the view uses this frame's position and direction and the current
            // zoom field of view.
            CreateLookAt();
        }

        public void DrawPlayerWeapon()
        {
            playerWeapon.DrawWeapon(view, projection);
        }





        public void CreateLookAt()
        {
            // The target is one direction step ahead, raised or lowered by cameraLookUpDown, which
            // gives pitch without rotating cameraDirection.
            view = Matrix.CreateLookAt(cameraPosition, cameraPosition + cameraLookUpDown + cameraDirection, cameraUp);
            // The aspect ratio comes from the current viewport; near plane 1 and far plane 10000
            // set what gets drawn.
            projection = Matrix.CreatePerspectiveFieldOfView(
           fieldOfView, myGraphicsDevice.Viewport.Width / (float)myGraphicsDevice.Viewport.Height, 1, 10000);
            viewProj = view * projection;




        }

        private void ResetZoomValues()
        {
            // Unzoomed defaults, used by the constructor and at the end of each zoom.
            fieldOfView = MathHelper.ToRadians(60);
            turnLeftRightPC = MathHelper.ToRadians(0.3f);
            turnUpDownPC = MathHelper.ToRadians(1f);

            turnLeftRightXBOX = MathHelper.ToRadians(0.9f);
            turnUpDownXBOX = MathHelper.ToRadians(1f);
        }
    }
}
