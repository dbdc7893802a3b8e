using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SolnoVo
{
    /// <summary>
    /// A full-screen ripple centred on one point: type 0 is a bomb blast and any other type is a
    /// shield. Initialize must run before ReInit, updateShader or Update, because those write to
    /// the effect parameters it looks up.
    /// </summary>
    public class DistortShader : DrawableGameComponent
    {
        // The shader programming data
        Vector2 centerCoord = new Vector2(0.5f);
        float distortion = 1;
        float divisor = 0.1f;
        float wave = 4.1887903f;
        float range = 30f;
        float size = 1;

        public bool exists;
        /// <Summary>
        /// How long this shader lasts.
        /// </Summary>
        public int life;
        public int Index = -1;

        private Texture2D resolveTarget;
        private Color[] backBufferData;
        private EffectParameter waveParam;
        private EffectParameter distortionParam;
        private EffectParameter centerCoordParam;
        private EffectParameter rangeParam;
        private EffectParameter sizeParam;
        // The render target we draw refractive objects to
        private RenderTarget2D ShaderRenderTarget;
        // The same content we draw to ShaderRenderTarget, in texture format so we can pass it to the shader
        private Texture2D ShaderTexture;
        // The shader effect with the distortion
        private Effect ripple;
        private SpriteBatch spriteBatch;   // how the game object will draw itself
        protected int type;
        protected bool addToDivisor = true;

        private Game1 game;

        public DistortShader(Game curGame, ref Effect ripple)
            : base(curGame)
        {
            game = (Game1)curGame;
            this.ripple = ripple;
        }
        public void ReInit(Vector2 position, float range, int type)
        {
            // Converts to 0 to 1 screen coordinates, so (640, 360) on a 1280 by 720 screen gives
            // (0.5, 0.5).
            centerCoord = new Vector2(position.X / game.Width, position.Y / game.Height);
            // type is stored before the init call because initShieldDistortion reads it: type 1
            // gets size 2500, other types 1250.
            this.type = type;
            if (type == 0)
            {
                initBombDistortion();
            }
            else
            {
                initShieldDistortion();
            }
            this.range = range;
         
            waveParam.SetValue(wave);
            distortionParam.SetValue(distortion);
            centerCoordParam.SetValue(centerCoord);
            rangeParam.SetValue(range);
            sizeParam.SetValue(size);
            exists = true;
        }
        public void updateShader(Vector2 position, int life)
        {
            // Vector2.Zero keeps the current centre, so this call cannot move the shader to the
            // screen origin.
            if (position != Vector2.Zero)
            {
                centerCoord = new Vector2(position.X / game.Width, position.Y / game.Height);
            }
            centerCoordParam.SetValue(centerCoord);
            this.life = life;
        }
        private void initBombDistortion()
        {
            size = 20;
            distortion = 2f;
            divisor = 0.1f;
            wave = (float)Math.PI / divisor;
            life = 90;
        }
        private void initShieldDistortion()
        {
            if (type == 1)
            {
                size = 2500;
            }
            else
            {
                size = 1250;
            }
            distortion = 1f;
            divisor = 0.00001f;
            wave = (float)Math.PI / divisor;
            life = 600;
            addToDivisor = true;
        }
        public void destroyObject()
        {
            exists = false;
        }
        public override void Initialize()
        {
            // DistortManager's Initialize calls this again after its constructor has; the shader
            // keeps the effect clone and textures the first call made.
            if (resolveTarget != null)
            {
                return;
            }
            base.Initialize();
            // Each instance uses its own clone, so its parameter values do not change other
            // shaders made from the same effect.
            ripple = ripple.Clone();

            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            resolveTarget = new Texture2D(GraphicsDevice, game.Width, game.Height, false, GraphicsDevice.PresentationParameters.BackBufferFormat);
            backBufferData = new Color[game.Width * game.Height];

            // Pass data to the ripple effect
            waveParam = ripple.Parameters["wave"];
            distortionParam = ripple.Parameters["distortion"];
            centerCoordParam = ripple.Parameters["centerCoord"];
            rangeParam = ripple.Parameters["range"];
            sizeParam = ripple.Parameters["size"];

            waveParam.SetValue(wave);
            distortionParam.SetValue(distortion);
            centerCoordParam.SetValue(centerCoord);
            rangeParam.SetValue(range);
            
            // Create a new render target for the distorted objects
            ShaderRenderTarget = CloneRenderTarget(GraphicsDevice, 1);
            ShaderTexture = new Texture2D(GraphicsDevice, ShaderRenderTarget.Width, ShaderRenderTarget.Height, false, ShaderRenderTarget.Format);
        }
        public override void Update(GameTime gameTime)
        {
            // Update Bomb Shader
            if (type == 0)
            {
                // The divisor rises 0.00005 per update and wraps to 0.1 once past 0.3, so wave
                // cycles from pi/0.1 down to pi/0.3.
                divisor += 0.00005f;
                if (divisor > 0.3f)
                {
                    divisor = 0.1f;
                }
                wave = (float)Math.PI / divisor;
            }
            else // Update Shield Shader - goes in and out pulses
            {
                if (addToDivisor)
                {
                    divisor += 0.000000001f;
                }
                else
                {
                    divisor -= 0.000000001f;
                }
                wave = (float)Math.PI / divisor;
            }

            waveParam.SetValue(wave);
            distortionParam.SetValue(distortion);
            centerCoordParam.SetValue(centerCoord);
            rangeParam.SetValue(range);
            sizeParam.SetValue(size);
            // The bomb starts at 90 and the shield at 600.
            life--;
            base.Update(gameTime);
        }

        #region ShaderRenderingHelperMethods
        /// <summary>
        /// Creates a 2D render target whose width-height match the width-height of the back buffer
        /// </summary>
        public static RenderTarget2D CloneRenderTarget(GraphicsDevice device, int numberLevels)
        {
            return new RenderTarget2D(device,
            device.PresentationParameters.BackBufferWidth,
            device.PresentationParameters.BackBufferHeight, numberLevels != 1,
            device.DisplayMode.Format, DepthFormat.None,
            device.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);
        }
        #endregion
        protected override void UnloadContent()
        {
            resolveTarget.Dispose();
            ShaderTexture.Dispose();
            ShaderRenderTarget.Dispose();
        }
        public void DrawHUD(GameTime gameTime)
        {
            // Copies the frame drawn so far out of the back buffer and draws it back over the
            // whole screen through the ripple pass. BlendState.Opaque replaces pixels instead of
            // blending.
            GraphicsDevice.GetBackBufferData(backBufferData);
            resolveTarget.SetData(backBufferData);
            // From here on the shader draws resolveTarget, so the texture made in Initialize is
            // released.
            if (ShaderTexture != resolveTarget)
            {
                ShaderTexture.Dispose();
            }
            ShaderTexture = resolveTarget;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, ripple);

                spriteBatch.Draw(ShaderTexture, Vector2.Zero, Color.White);

            spriteBatch.End();
        }
    }
}
