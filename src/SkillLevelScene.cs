using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SolnoVo.Core;

namespace SolnoVo
{
    /// <summary>
    /// Skill-level menu, drawn over the title art or over the paused battle. The highlighted entry
    /// is game.skillLevel: 0 Easy, 1 Normal, 2 Hard, 3 Nightmare. Game1 handles confirm and back.
    /// </summary>
    public class SkillLevelScene : GameScene
    {
        private Game1 game;
        protected TextMenuComponent menu;
        protected Texture2D textureBackTexture;
        protected SpriteBatch spriteBatch;

        public SkillLevelScene(Game curGame, ref Texture2D textureBack, ref Texture2D textureFront, SpriteFont smallFont, SpriteFont largeFont, Texture2D choosePlayerSelectedTexture)
            : base(curGame)
        {
            game = (Game1)curGame;
            textureBackTexture = textureBack;

            // The front texture is the menu's translucent backdrop, as text-bg is for StartScene.
            menu = new TextMenuComponent(game, largeFont, largeFont, textureFront, 1.0f, false);
            string[] items = { "Easy", "Normal", "Hard", "Nightmare" };
            menu.SetMenuItems(items);
            Components.Add(menu);

            spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
        }

        /// <summary>
        /// Opens on the skill level chosen last time, Normal at first.
        /// </summary>
        public override void Show()
        {
            menu.Position = new Vector2(game.Width / 2, game.Height / 2);
            menu.SelectedIndex = game.skillLevel;
            base.Show();
        }

        /// <summary>
        /// The menu moves first, so game.skillLevel always follows the highlighted entry and is
        /// already set when Game1 moves on.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            game.skillLevel = menu.SelectedIndex;
        }

        /// <summary>
        /// Left empty so the scene draws only through DrawHUD, from the shared sprite batch.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }

        public void DrawHUD(GameTime gameTime)
        {
            // With no match running the background fills the screen; otherwise the menu is drawn
            // over the paused battle.
            if (!game.gameInProgress)
            {
                spriteBatch.Draw(textureBackTexture, Vector2.Zero, null, Color.White);
            }
            else
            {
                game.actionScene.Draw(gameTime);
            }
            menu.Draw(gameTime);
        }
    }
}
