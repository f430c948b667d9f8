/*
 * Keeps a first-person or NPC camera's view and projection matrices. Update adds input-scaled yaw
 * and pitch to the stored angles, moves Position along the yaw-rotated translation, places the
 * look-at point one unit ahead and rebuilds the view matrix, offset by a random jitter while a
 * shake started by Shake is running. UpdateViewMatrix and GetOriginalView build views straight
 * from Position and LookAt, with no rotation or shake, so both should be called after those are
 * set. The constructor picks the projection by camera type, and UpdateProjectionMatrix can replace
 * it later.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Blockhead
{
    /// <summary>
    /// General camera class.
    /// </summary>
    public class Camera
    {
        #region Fields

        public Vector3 Position;
        private Vector3 _lookAt;

        private Matrix _viewMatrix;
        /// <summary>
        /// Set only by GetOriginalView; Update and UpdateViewMatrix never change it.
        /// </summary>
        private Matrix _originalViewMatrix;
        private Matrix _projectionMatrix;

        /// <summary>
        /// Cached so UpdateProjectionMatrix can rebuild the projection without the viewport.
        /// </summary>
        private float _aspectRatio;

        public BoundingFrustum viewFrustrum;

        
        /// <summary>
        /// Variable adjusted when the mouse moves sideways
        /// </summary>
        public float leftRightRot;
        
        /// <summary>
        /// Variable adjusted when the mouse moves up and down
        /// </summary>
        public float upDownRot;


        /// <summary>
        /// Scales raw rotation input; an input of 1 adds 0.05 radians, about 2.9 degrees, to the
        /// stored angle.
        /// </summary>
        public float rotationSpeed = 0.05f;
        /// <summary>
        /// Multiplies the translation once per Update call; elapsed time is not applied.
        /// </summary>
        public float translationSpeed = 50f;


        #region Fields: Screen Shake

        bool shaking = false;

        float shakeMagnitude;
        float shakeDuration;

        /// <summary>
        /// Seconds elapsed in the current shake, clamped to shakeDuration.
        /// </summary>
        float shakeTimer;

        Random r = new Random();

        /// <summary>
        /// Keeps its last value between Updates; the final shake frame computes it as zero.
        /// </summary>
        Vector3 shakeOffset = new Vector3();

        #endregion

        #endregion

        public Camera(Viewport viewport, CameraType camType)
        {
            _aspectRatio = viewport.AspectRatio;

           // NPC cameras use a very narrow 3-degree field of view.
           if(camType == CameraType.NPC)
           {
               //required for 3D object rendering
                _projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(3), _aspectRatio, 1f, 100000f);
           }
            else if (camType == CameraType.FirstPerson)
           {
               _projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(50), _aspectRatio, 1f, 100000f);
           }
        }

        /// <summary>
        /// Remembers the original view matrix that was set when
        /// the camera was initialized.
        /// </summary>
        public void GetOriginalView()
        {
            _originalViewMatrix = Matrix.CreateLookAt(Position, _lookAt, Vector3.Up);
        }

        #region Properties

        public Vector3 LookAt
        {
            get { return _lookAt; }
            set { _lookAt = value; }
        }

        public Matrix ViewMatrix
        {
            get { return _viewMatrix; }
        }

        public Matrix OriginalViewMatrix
        {
            get { return _originalViewMatrix; }
        }

        public Matrix ProjectionMatrix
        {
            get { return _projectionMatrix; }
        }

        #endregion

        #region Rendering & Related

        /// <summary>
        /// Calculates the new view matrix, using the updated camera position and the updated lookAt vector
        /// </summary>

        public void Update(Vector3 translation, float leftRightRot, float upDownRot, GameTime gameTime)
        {
            #region Shake Camera

            // While shaking, the jitter shrinks with the square of progress. For a 1-second shake
            // at 0.5 seconds, percentComplete is 0.5, damper is 0.75 and intensity is 0.75 times
            // the magnitude.
            if (shaking)
            {
                shakeTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (shakeTimer >= shakeDuration)
                {
                    shaking = false;
                    // Clamping makes percentComplete exactly 1 on the last frame, so damper and
                    // the offset become zero and the camera settles.
                    shakeTimer = shakeDuration;
                }

                float percentComplete = shakeTimer / shakeDuration;
                float damper = 1.0f - (percentComplete * percentComplete);
                float intensity = shakeMagnitude * damper;

                // Each axis gets an independent value in [-1, 1) scaled by intensity.
                shakeOffset = new Vector3(NextFloat(),
                                          NextFloat(),
                                          NextFloat()) * intensity;
            }

            #endregion

            this.leftRightRot += leftRightRot * rotationSpeed;
            this.upDownRot += upDownRot * rotationSpeed;
            // Pitch about X is applied before yaw about Y, so the forward vector tilts first and
            // then turns.
            Matrix rotationMatrix = Matrix.CreateRotationX(this.upDownRot) *
                                    Matrix.CreateRotationY(this.leftRightRot);
            Vector3 transformedReference = Vector3.Transform(Vector3.Forward,
                                                            rotationMatrix);
            // Only yaw rotates the movement, so looking up or down never moves the camera
            // vertically.
            Position += Vector3.Transform(translation, Matrix.CreateRotationY(this.leftRightRot)) * translationSpeed;

            _lookAt = transformedReference + Position;

            // The same offset is added to eye and target, so the shake translates the view without
            // turning it, and Position itself is left unchanged.
            _viewMatrix = Matrix.CreateLookAt(Position + shakeOffset, _lookAt + shakeOffset, Vector3.Up);
        }

        public void UpdateViewMatrix()
        {
            _viewMatrix = Matrix.CreateLookAt(Position, _lookAt, Vector3.Up);
        }

        public void UpdateProjectionMatrix(float distanceToObj)
        {
            // The far plane must stay above the near plane of 1.
            _projectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(3f), _aspectRatio, 1f, distanceToObj);
        }

        #endregion

        #region Shake Camera

        /// <summary>
        /// Calling this during a shake replaces it and restarts the timer from zero.
        /// </summary>
        public void Shake(float magnitude, float duration)
        {
            shaking = true;
            shakeMagnitude = magnitude;
            shakeDuration = duration;
            shakeTimer = 0f;
        }

        private float NextFloat()
        {
            // Maps NextDouble's [0, 1) range onto [-1, 1).
            return (float)r.NextDouble() * 2.0f - 1.0f;
        }

        #endregion
    }
}
