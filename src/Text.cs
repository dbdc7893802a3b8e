using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SolnoVo
{
    /// <summary>
    /// One pooled floating message of the TextManager: lines of text centred on a position over a
    /// piece of the text background, fading in when armed and out over its last 100 updates. It
    /// works as ErrorText does, with the font, position, colour and life given to each ReInit.
    /// </summary>
    public class Text : DrawableGameComponent
    {
        protected SpriteBatch spriteBatch;
        protected SpriteFont font;
        protected Color fontColor;
        private byte messageAlpha;
        private float spriteScale;

        protected Texture2D text_bgTexture;

        protected Vector2 position = new Vector2();
        public int Index = -1;
        public int life = -1;
        public bool exists;
        private int startFade = 1;

        protected string[] TextToDraw;

        public Text(Game game, ref Texture2D text_bgTexture)
            : base(game)
        {
            this.text_bgTexture = text_bgTexture;
            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
        }

        //ReInit
        public void ReInit(SpriteFont inputFont, Vector2 startPosition, string[] inputMessage, Color inputColor, int startingLife)
        {
            // A repeat of the same first line while the message is still live is ignored, so
            // calling this every frame does not restart the fade-in or life; TextToDraw is only
            // read once exists is set, so it is never null here.
            if (life > 0 && exists)
                if (inputMessage[0] == TextToDraw[0])
                    return;

            exists = true;
            font = inputFont;
            position = startPosition;
            TextToDraw = inputMessage;
            fontColor = inputColor;
            life = startingLife;
            startFade = 1;
            spriteScale = .75f;
        }

        public void destroy()
        {
            exists = false;
        }

        public override void Update(GameTime gameTime)
        {
            if (!exists)
                return;
            if (life > 0)
                life--;
            if (life == 0)
                destroy();

            // startFade counts 1..29 as a fade-in ramp and is then parked at 0, which disables the
            // ramp until ReInit sets it back to 1.
            if (startFade > 0)
                startFade++;

            if (startFade == 30)
                startFade = 0;

            base.Update(gameTime);
        }

        //DrawHUD
        public void DrawHUD(GameTime gameTime)
        {
            if (!exists)
                return;

            // Alpha caps at 150; fade-out takes over below 100 frames of life, e.g. life 50 gives
            // 75.
            messageAlpha = 150;

            if (life < 100)
                messageAlpha = (byte)(life / 100.0f * 150.0f);

            // The fade-in overrides the fade-out, e.g. startFade 15 gives alpha 75 whatever life
            // is.
            if (startFade > 0)
                messageAlpha = (byte)(startFade / 30.0f * 150.0f);

            drawBackground();

            drawText();

            base.Draw(gameTime);
        }

        public void fadeText()
        {
            // Shortens the remaining life to at most 100 frames so the message enters the fade-out
            // range at once instead of vanishing.
            if (life > 100)
                life = 100;
        }

        private void drawBackground()
        {
            Vector2 biggestSize = font.MeasureString(TextToDraw[0]);
            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 size = font.MeasureString(TextToDraw[i]);
                if (size.X > biggestSize.X)
                    biggestSize = size;
            }

            // The width comes from the widest line and the height is one line height per line,
            // plus 50 padding each way; the rectangle is cut from the texture at offset 50,50.
            Rectangle sourceRectangle = new Rectangle(50, 50, (int)biggestSize.X + 50, (int)biggestSize.Y * TextToDraw.Length + 50);

            spriteBatch.Draw(text_bgTexture, position, sourceRectangle, new Color(Color.White, messageAlpha), 0, new Vector2(sourceRectangle.Width / 2, sourceRectangle.Height / 2), spriteScale, SpriteEffects.None, 1);
        }

        private void drawText()
        {
            float gap = font.MeasureString(TextToDraw[0]).Y;
            // Starts half the block height above position so the lines are centred vertically on
            // it, e.g. 3 lines with gap 20 start 20 above.
            Vector2 startPos = new Vector2(position.X, position.Y - (TextToDraw.Length - 1) * gap / 2);

            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 size = font.MeasureString(TextToDraw[i]);
                // The alpha is scaled by 1.7 so text reaches 255 at the 150 cap, keeping it more
                // opaque than the background; a black copy offset by one pixel gives a drop
                // shadow.
                spriteBatch.DrawString(font, TextToDraw[i], new Vector2(startPos.X + 1, startPos.Y + 1), new Color(Color.Black.R, Color.Black.G, Color.Black.B, (byte)(messageAlpha * 1.7)), 0, new Vector2(size.X / 2, size.Y / 2), spriteScale, SpriteEffects.None, 1);
                spriteBatch.DrawString(font, TextToDraw[i], new Vector2(startPos.X, startPos.Y), new Color(fontColor.R, fontColor.G, fontColor.B, (byte)(messageAlpha * 1.7)), 0, new Vector2(size.X / 2, size.Y / 2), spriteScale, SpriteEffects.None, 1);
                startPos = new Vector2(startPos.X, startPos.Y + gap);
            }
        }
    }
}
