using System;
using LorvoTec;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GreenLight.Tests
{
    // Curves the cars drive along, the camera that places markers, the graph line batch, the zoom noise and the effect cues.
    public class EngineManagersTests
    {
        static Curve2 MakeCurve(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            Curve2 curve = new Curve2();
            curve.m_P[0] = a;
            curve.m_P[1] = b;
            curve.m_P[2] = c;
            curve.m_P[3] = d;
            return curve;
        }

        // A straight road from 0 to 3 whose handles bunch the parameter towards the ends.
        static Curve2 UnevenLine()
        {
            return MakeCurve(new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 0), new Vector2(3, 0));
        }

        [Fact]
        public void Curve2GivesBezierPointsUnitTangentsAndLength()
        {
            Curve2 arch = MakeCurve(new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0));
            Assert.Equal(new Vector2(0.5f, 0.75f), arch.GetPoint(0.5f));
            Assert.Equal(new Vector2(1, 0), arch.GetPoint(1));
            Assert.Equal(new Vector2(0, 1), arch.GetTangent(0));
            Assert.Equal(new Vector2(1, 0), arch.GetTangent(0.5f));
            Assert.Equal(new Vector2(0, -1), arch.GetTangent(1));

            Curve2 line = UnevenLine();
            Assert.Equal(1.875f, line.GetPoint(0.5f).X, 4);
            Assert.Equal(3f, line.GetLength(0, 1, 8), 4);
            Assert.Equal(1.875f, line.GetLength(0.0f, 0.5f, 8), 4);
        }

        [Fact]
        public void CurveLenPWLRemapsDistanceToEvenSpacingAlongTheCurve()
        {
            Curve2 line = UnevenLine();
            CurveLenPWL remap = new CurveLenPWL(16);
            remap.SetCurve(line);
            foreach (float distance in new[] { 0.3f, 1.0f, 1.5f, 2.7f })
            {
                Assert.Equal(distance, line.GetPoint(remap.Remap(distance)).X, 2);
            }
            Assert.Equal(0f, remap.Remap(-1f));
            Assert.Equal(1f, remap.Remap(5f));
        }

        [Fact]
        public void WorldToClipPlacesPointsOnTheCameraViewport()
        {
            Camera cam = new Camera();
            // As GameWorld places it: looking down from height 4, map X to the right, map Z up.
            cam.SetCameraMatrix(MatrixHelp.LookAt(new Vector3(0, 4, 0), new Vector3(0, -1, 0), new Vector3(0, 0, 1)));
            Viewport port = new Viewport();
            port.Width = 1280;
            port.Height = 720;
            cam.Viewport = port;
            cam.Calculate();

            Vector2 centre = cam.WorldToClip(new Vector3(0, 0, 0));
            Assert.Equal(640f, centre.X, 2);
            Assert.Equal(360f, centre.Y, 2);
            // 45 degree field of view: a point 1 off the axis at distance 4 lies 0.25 / tan(22.5) of
            // the half height from the centre, and the half width is 16/9 of the half height.
            float tan = (float)Math.Tan(Math.PI / 8);
            Assert.Equal(640f + 640f * 0.25f / (tan * 16f / 9f), cam.WorldToClip(new Vector3(1, 0, 0)).X, 2);
            Assert.Equal(360f - 360f * 0.25f / tan, cam.WorldToClip(new Vector3(0, 0, 1)).Y, 2);

            // A split-screen camera on the right half puts the axis in that half's centre.
            port.X = 640;
            port.Width = 640;
            cam.Viewport = port;
            cam.Calculate();
            Assert.Equal(960f, cam.WorldToClip(new Vector3(0, 0, 0)).X, 2);
        }

        [Fact]
        public void HistogramGraphDrawTakesAFullFrameOfLines()
        {
            HistogramGraphDraw lines = new HistogramGraphDraw();
            for (int i = 0; i < 4096; i++)
            {
                lines.AddLine(new Vector3(i, 0, 0), new Vector3(i, 1, 0), Color.White);
            }
        }

        [Fact]
        public void NoiseIsContinuousAndWithinRange()
        {
            Noise noise = new Noise();
            float last = noise.SampleFMB(-20f, 4);
            float min = last, max = last;
            for (float x = -20f; x < 20f; x += 0.001f)
            {
                float v = noise.SampleFMB(x, 4);
                Assert.InRange(v, -1f, 1f);
                Assert.True(Math.Abs(v - last) < 0.05f, "jump at " + x);
                min = Math.Min(min, v);
                max = Math.Max(max, v);
                last = v;
            }
            Assert.True(max - min > 0.5f);
        }

        [Fact]
        public void PlayFXCueReturnsAPlayingCueTheGameCanStop()
        {
            AudioManager audio = AudioManager.GetInstance();
            audio.Initialise("Content\\Audio\\", "AudioProject.xgs");
            audio.LoadBanks();
            audio.WaitForBanks();

            Cue siren = audio.PlayFXCue("Siren");
            Assert.True(siren.IsPlaying);
            siren.Stop(AudioStopOptions.Immediate);
            Assert.False(siren.IsPlaying);
        }
    }
}
