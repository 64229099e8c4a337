/*
 * Base game state that owns a list of GameWorlds, a HUD page, a sprite batch and a post-process
 * step, and drives them each frame. Update advances the game-over timer, zeroes the frame time
 * while paused, adds up play time until game over, calls the DoUpdate hook, eases screen
 * saturation, routes input, then updates each world. Draw resets the render targets and draws each
 * world's scene. It then draws, in one sprite batch, the subclass sprites, the world sprites, the
 * HUD and the after-HUD sprites in that order. Last, it desaturates the main target when
 * saturation is below 0.999 and advanced graphics are on. Subclasses such as GameStateGreenFront
 * add worlds in DoInit and override the virtual hooks.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
using GreenLightProject.GameGraph;
using NodeGraphNS;
using LorvoTec.Hud;

namespace GreenLightProject.GameStates
{
    class GameStateGreen : GameStateBase
    {
        protected List<GameWorld> m_WorldList;
        /// <summary>
        /// Adds the delta only while the game is not over; paused frames add zero.
        /// </summary>
        protected float m_GameTimePassed = 0f;

        protected bool m_Paused = false;
        protected bool m_GameOver = false;
        /// <summary>
        /// Update calls this whenever m_GameOver is true, so it must be assigned before that flag
        /// is set.
        /// </summary>
        protected LorvoTec.Timer m_GameOverTimer;

        protected HudPage m_Hud;
        protected bool m_MenuMode;
        /// <summary>
        /// Follows m_SaturationTarget: drops at once and climbs back at rate 5 per second, capped
        /// at 1.
        /// </summary>
        private float m_Saturation;
        protected float m_SaturationTarget;
        protected SpriteBatch m_SpriteBatch;
        protected PostProcess m_PostProcess;
        private HistogramGraphDraw m_HistogramSink;

        public GameStateGreen()
        {
            m_MenuMode = false;
            m_WorldList = new List<GameWorld>();
            m_PostProcess = new PostProcess();
            m_Paused = false;
            m_GameOver = false;

            m_Saturation = 1f;
            m_SaturationTarget = 1f;

            m_GameTimePassed = 0f;
        }

        /// <summary>
        /// Disposes the sprite batch created in DoInit, so DoInit must have run first.
        /// </summary>
        public override void Shutdown()
        {
            foreach (GameWorld world in m_WorldList)
            {
                world.Shutdown();
            }

            if (m_Hud != null)
            {
                m_Hud.Shutdown();
                m_Hud = null;
            }
            m_SpriteBatch.Dispose();

            base.Shutdown();
        }

        protected override void DoInit()
        {
            m_PostProcess.Initialise(m_Content, m_Graphics, m_Graphics.GraphicsDevice.Viewport);

            m_SpriteBatch = new SpriteBatch(m_Graphics.GraphicsDevice);

            m_GameOver = false;
        }

        protected virtual void UpdateControls()
        {
            // Input is read only while an input is active, and it reaches the worlds' traffic
            // managers only outside menu mode, game over and pause.
            if (InputManager.GetInstance().ActiveCount() > 0)
            {
                InputManager.GetInstance().DirectPadStateMaster();

                if ((!m_MenuMode) && (!m_GameOver) && (!m_Paused))
                {
                    foreach (GameWorld world in m_WorldList)
                    {
                        world.TrafficManager.OnInput();
                    }
                }
            }
        }

        protected virtual void DoUpdate(float fDeltaTime)
        {

        }

        public override void Update(float fDeltaTime)
        {
            if (m_GameOver)
            {
                m_GameOverTimer.Update(fDeltaTime);
             }


            // Zero delta freezes DoUpdate, the saturation ease and the worlds while paused; the
            // game-over timer above has already used the real delta.
            if (m_Paused)
                fDeltaTime = 0f;

            if (!m_GameOver)
            {
                 m_GameTimePassed = m_GameTimePassed + fDeltaTime;
            }


            DoUpdate(fDeltaTime);

            if (m_SaturationTarget < m_Saturation)
            {
                // Go to the greyscale immediately
                m_Saturation = m_SaturationTarget;
            }
            else
            {
                // Come back in slowly
                m_Saturation = m_Saturation + (m_SaturationTarget - m_Saturation) * fDeltaTime * 5f;
                // Example: from 0.2 toward 1 with dt 0.02, the saturation rises by 0.08 in one
                // frame.
                if (m_Saturation > 1f)
                    m_Saturation = 1f;
            }

            // Runs after DoUpdate but before the worlds update, so input takes effect in this
            // frame's world update.
            UpdateControls();


            foreach (GameWorld world in m_WorldList)
            {
                world.Update(fDeltaTime, m_GameOver);
            }
            
            base.Update(fDeltaTime);

        }

        protected virtual void StartMusic()
        {
        }

        protected virtual void DoDrawSprites()
        {
        }

        protected virtual void DoDrawHud()
        {
            if (!m_MenuMode) // Right now not required to draw the HUD when in menu mode
            {
                // The HUD is hidden while paused.
                if ((!m_Paused) && (m_Hud != null))
                    m_Hud.Draw(m_SpriteBatch,1f);
            }
        }

        protected virtual void DoDrawBoard()
        {

        }
        public override void Draw()
        {
            // Render to Target0
            // Render to Target1 
            RenderTargetManager.GetInstance().Target(RT.TARGET_RESET);
            RenderTargetManager.GetInstance().Target(RT.TARGET_RESET_SMALL);

            m_Graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;

            {
                foreach (GameWorld world in m_WorldList)
                {
                    world.Draw(m_Graphics.GraphicsDevice, m_Paused, !m_MenuMode);
                }
            }

            FontManager.GetInstance().Font(FontEnum.FONT_KROFTY);

            // One batch for all layers; later draws appear over earlier ones, so the HUD covers
            // world sprites and after-HUD sprites cover the HUD.
            m_SpriteBatch.Begin();

            DoDrawSprites();

            foreach (GameWorld world in m_WorldList)
            {
                world.DrawSprites(m_SpriteBatch, !m_MenuMode);
            }

            DoDrawHud();

            foreach (GameWorld world in m_WorldList)
            {
                world.DrawSpritesAfterHUD(m_SpriteBatch, !m_MenuMode);
            }

            m_SpriteBatch.End();


            RenderTarget2D rt1, rt2;

            // Skipped entirely at full saturation or without advanced graphics.
            if ((m_Saturation < 0.999f)&&(GameStateStack.GetInstance().AdvGraphics))
            {
                rt1 = RenderTargetManager.GetInstance().Target(RT.Main);
                rt2 = RenderTargetManager.GetInstance().Target(RT.HalfA);

                m_PostProcess.m_Blend = SpriteBlendMode.None;
                m_PostProcess.ClearCorrection();
                // Squared, so a saturation of 0.5 is applied as 0.25.
                m_PostProcess.AddSaturation(m_Saturation * m_Saturation);

                // The colour-adjusted image from Main is written into HalfA, then copied back into
                // Main untinted.
                m_PostProcess.ColorAdjust(rt1, rt2);

                m_PostProcess.ImageCopy(rt2, rt1, Color.White);
            }

            base.Draw();
            
        }
    }
}
