/*
 * Keeps a fixed pool of Text objects, all created in the constructor, and reuses slots whose
 * exists flag is false when new messages arrive. Every addText overload leads to one that claims
 * the first free slot and reinitialises it with the font, position, lines, colour and life. When
 * every slot is in use, the message is dropped. Update destroys texts whose life has run out and
 * updates those still in use. Drawing happens only through DrawHUD, since Draw is empty.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SolnoVo
{
    public class TextManager : DrawableGameComponent
    {
        /// <summary>
        /// Pool of texts in which each text's Index matches its slot, so callers can address a slot
        /// through updateText or fadeText.
        /// </summary>
        protected List<Text> objects;
        protected int maxObjects;

        protected Texture2D text_bgTexture;

        protected SpriteFont font;

        public TextManager(Game game, ref Texture2D text_bgTexture, SpriteFont inputFont, int inputMaxObjects) : base(game)
        {
            font = inputFont;
            maxObjects = inputMaxObjects;
            objects = new List<Text>(inputMaxObjects);

            this.text_bgTexture = text_bgTexture;
            addText(Vector2.Zero, "", Color.White);

            // Fills the list up to maxObjects once, and no other method shown adds to it. Every
            // Text receives the same background texture.
            while (objects.Count < maxObjects)
            {
                Text temp = new Text(Game, ref text_bgTexture);
                temp.Initialize();
                objects.Add(temp);
                temp.Index = (objects.Count - 1);
            }
        }

        public override void Initialize()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Initialize();
            }
            base.Initialize();
        }

        /// <summary>
        /// Linear scan for the first slot not in use. It returns -1 when the pool is full.
        /// </summary>
        int FindUsableObject()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (!objects[i].exists)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Overloads without a life pass -1 to the full overload.
        /// </summary>
        public void addText(Vector2 startPosition, string message, Color inputColor)
        {
            addText(startPosition, message, inputColor, -1);
        }

        public void addText(Vector2 startPosition, string[] message, Color inputColor)
        {
            addText(startPosition, message, inputColor, -1);
        }

        /// <summary>
        /// A single message is wrapped in a one-element array so that all paths share the array
        /// overload.
        /// </summary>
        public void addText(Vector2 startPosition, string message, Color inputColor, int startingLife)
        {
            string[] finalString = new string[1];
            finalString[0] = message;

            addText(startPosition, finalString, inputColor, startingLife);
        }

        public void addText(Vector2 startPosition, string[] message, Color inputColor, int startingLife)
        {
            int index = FindUsableObject();

            // A full pool drops the message without any error.
            if (index != -1)
            {
                objects[index].ReInit(font, startPosition, message, inputColor, startingLife);
                objects[index].Index = index;
            }
        }

        /// <summary>
        /// Frees every slot at once without destroying the texts, so they can be reused straight
        /// away.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].exists = false;
            }
        }

        /// <summary>
        /// Updates all texts and removes expired ones.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                // Each text is checked for expiry first, and then updated only if it still exists.
                if (objects[i].life <= 0)
                {
                    objects[i].destroy();
                }

                if (objects[i].exists)
                    objects[i].Update(gameTime);
            }
            base.Update(gameTime);
        }

        public List<Text> AllObjects
        {
            get { return objects; }
        }

        /// <summary>
        /// The index is used directly, so it must be a slot in the list; an index outside the list
        /// throws.
        /// </summary>
        public void updateText(int index, Vector2 startPosition, string[] message, Color inputColor, int startingLife)
        {
            objects[index].ReInit(font, startPosition, message, inputColor, startingLife);
        }

        public void fadeText(int index)
        {
            objects[index].fadeText();
        }

        /// <summary>
        /// Texts are drawn through DrawHUD.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Called from outside for HUD drawing, and draws only the texts still in use.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                    objects[i].DrawHUD(gameTime);
            }

            base.Draw(gameTime);
        }

        public void DrawShadow()
        {
            for (int i = 0; i < objects.Count; i++)
            {
            }
        }
    }
}
