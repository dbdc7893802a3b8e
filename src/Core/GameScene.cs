using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SolnoVo.Core
{
    /// <summary>
    /// A screen of the game holding its own components. It starts hidden and disabled; Show and
    /// Hide switch it. Its children draw inside the batch Game1 has open.
    /// </summary>
    public class GameScene : DrawableGameComponent
    {
        private readonly List<GameComponent> components = new List<GameComponent>();

        public GameScene(Game game)
            : base(game)
        {
            Visible = false;
            Enabled = false;
        }

        public List<GameComponent> Components
        {
            get { return components; }
        }

        public virtual void Show()
        {
            Visible = true;
            Enabled = true;
        }

        public virtual void Hide()
        {
            Visible = false;
            Enabled = false;
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].Enabled)
                {
                    components[i].Update(gameTime);
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < components.Count; i++)
            {
                DrawableGameComponent drawable = components[i] as DrawableGameComponent;
                if (drawable != null && drawable.Visible)
                {
                    drawable.Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }
    }
}
