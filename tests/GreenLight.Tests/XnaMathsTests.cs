using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GreenLight.Tests
{
    // The rules of the XNA 3.1 maths stand-in that the game's camera, ramps and colours rely on.
    public class XnaMathsTests
    {
        static Vector2 ToClip(Vector3 p, Matrix viewProj)
        {
            Vector4 c = Vector4.Transform(p, viewProj);
            return new Vector2(c.X / c.W, c.Y / c.W);
        }

        [Fact]
        public void CameraFromLookAtProjectsViewAxisToClipCentre()
        {
            // The game's camera looks down from (0,4,0); its view is the inverse of that world matrix.
            Matrix world = MatrixHelp.LookAt(new Vector3(0, 4, 0), new Vector3(0, -1, 0), new Vector3(0, 0, 1));
            Matrix viewProj = Matrix.Invert(world) * Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1f, 0.1f, 100f);

            Vector2 centre = ToClip(new Vector3(0, 0, 0), viewProj);
            Assert.Equal(0f, centre.X, 4);
            Assert.Equal(0f, centre.Y, 4);
            // 90 degree field of view at distance 4: a point 2 along Right lands halfway to the edge.
            Assert.Equal(0.5f, ToClip(new Vector3(2, 0, 0), viewProj).X, 4);
            Assert.Equal(0.5f, ToClip(new Vector3(0, 0, 2), viewProj).Y, 4);
        }

        [Fact]
        public void RotationTransformsAndInvertsInRowVectorOrder()
        {
            Matrix rot = Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.PiOver2);
            Vector3 v = Vector3.Transform(new Vector3(1, 0, 0), rot);
            Assert.Equal(0f, v.X, 5);
            Assert.Equal(-1f, v.Z, 5);

            Matrix move = Matrix.Identity;
            move.Translation = new Vector3(3, 0, 0);
            // v * (move * rot) moves first, then rotates; the inverse undoes both.
            Vector3 p = Vector3.Transform(new Vector3(1, 2, 0), move * rot);
            Assert.Equal(-4f, p.Z, 5);
            Vector3 back = Vector3.Transform(p, Matrix.Invert(move * rot));
            Assert.Equal(1f, back.X, 4);
            Assert.Equal(2f, back.Y, 4);
            Assert.Equal(0f, back.Z, 4);
        }

        [Fact]
        public void ColorIntLiteralsAreBytesAndFloatsAreClampedFractions()
        {
            Color bytes = new Color(128, 128, 128, 255);
            Assert.Equal(128, bytes.R);
            Assert.Equal(255, bytes.A);

            // As in GameStateTitle: new Color(1, 1, 1, alpha) is white with a fractional alpha.
            Color fade = new Color(1, 1, 1, 0.5f);
            Assert.Equal(255, fade.G);
            Assert.Equal(128, fade.A);
            Color clamped = new Color(new Vector4(2f, -1f, 0f, 1f));
            Assert.Equal(255, clamped.R);
            Assert.Equal(0, clamped.G);

            fade.A = 10;
            Assert.Equal(255, fade.B);
            Assert.Equal(10, fade.A);
        }
    }
}
