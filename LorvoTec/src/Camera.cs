using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LorvoTec
{
    //! a perspective camera placed by its camera matrix, drawing into one viewport of the screen
    public class Camera
    {
        //! vertical field of view in radians, 45 degrees
        const float FieldOfView = MathHelper.PiOver2 * 0.5f;

        //! near clip distance
        const float NearPlane = 0.01f;

        //! far clip distance
        const float FarPlane = 100.0f;

        //! the whole screen; a camera's viewport is all or part of it
        public static Viewport FullViewPort;

        //! the part of the screen this camera draws into
        public Viewport Viewport;

        //! camera to world: Right, Up and Backward axes, position in Translation
        public Matrix m_CameraMatrix;

        //! world to clip space, View * Projection; set by Calculate
        public Matrix m_ViewProj;

        //! ctor
        public Camera()
        {
            m_CameraMatrix = Matrix.Identity;
            m_ViewProj = Matrix.Identity;
        }

        //! place the camera; Calculate makes it take effect
        public void SetCameraMatrix(Matrix CameraMatrix)
        {
            m_CameraMatrix = CameraMatrix;
        }

        //! rebuild m_ViewProj from the camera matrix and the viewport's aspect
        public void Calculate()
        {
            Matrix View = Matrix.Invert(m_CameraMatrix);
            Matrix Projection = Matrix.CreatePerspectiveFieldOfView(FieldOfView, (float)Viewport.Width / (float)Viewport.Height, NearPlane, FarPlane);
            m_ViewProj = View * Projection;
        }

        //! screen position in pixels of a world point: the clip-space point mapped onto this
        //! camera's viewport, y down
        public Vector2 WorldToClip(Vector3 Position)
        {
            Vector4 Clip = Vector4.Transform(Position, m_ViewProj);
            float X = Clip.X / Clip.W;
            float Y = Clip.Y / Clip.W;
            return new Vector2(Viewport.X + (X + 1.0f) * 0.5f * Viewport.Width,
                               Viewport.Y + (1.0f - Y) * 0.5f * Viewport.Height);
        }
    }
}
