using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo.Core
{
    /// <summary>
    /// Draws one texture on the screen, placed by its DrawMode, inside the batch Game1 has open.
    /// </summary>
    public class ImageComponent : DrawableGameComponent
    {
        public enum DrawMode
        {
            Center
        }

        protected readonly Texture2D texture;
        protected readonly DrawMode drawMode;

        public ImageComponent(Game game, ref Texture2D texture, DrawMode drawMode)
            : base(game)
        {
            this.texture = texture;
            this.drawMode = drawMode;
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Viewport viewport = Game.GraphicsDevice.Viewport;
            // Center: the middle of the texture on the middle of the screen, unscaled.
            spriteBatch.Draw(texture, new Vector2((viewport.Width - texture.Width) / 2, (viewport.Height - texture.Height) / 2), Color.White);
            base.Draw(gameTime);
        }
    }
}
