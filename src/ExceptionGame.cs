using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SolnoVo
{
    /// <summary>
    /// The error screen run after the game has failed: it records the exception in log.txt and
    /// shows it until the player presses Escape, or Back or B on a pad.
    /// </summary>
    public class ExceptionGame : Game
    {
        readonly GraphicsDeviceManager graphics;
        readonly Exception exception;
        SpriteBatch spriteBatch;
        SpriteFont font;

        public ExceptionGame(Exception exception)
        {
            this.exception = exception;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            // MonoGame keeps the failed game's GL context in a static list and deletes it once the
            // next game draws, after SDL has closed its display, which crashes. It went with the
            // failed game's window, so it is dropped from the list.
            IList staleContexts = (IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            staleContexts?.Clear();
            Logger.add(exception.ToString());
            Logger.compile();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("menuSmall");
        }

        protected override void Update(GameTime gameTime)
        {
            GamePadState pad = GamePad.GetState(PlayerIndex.One);
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || pad.Buttons.Back == ButtonState.Pressed || pad.Buttons.B == ButtonState.Pressed)
            {
                Exit();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            string text = "An error has occurred (written to log.txt):\n\n" + exception.GetType().Name + ": " + exception.Message
                + "\n\n" + exception.StackTrace + "\n\nPress Escape or Back to exit.";
            spriteBatch.DrawString(font, text, new Vector2(40, 40), Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
