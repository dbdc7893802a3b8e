/*
 * Keeps a fixed pool of Healthbar objects, all created in the constructor, and reuses slots
 * through each one's exists flag instead of allocating new ones. addHealthbar claims the lowest
 * free slot and returns its index, or -1 when every slot is in use. Callers keep that index to
 * move, resize or free the bar through updateHealthbar and destroyObject. Update, Draw and DrawHUD
 * visit only slots whose exists is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace SolnoVo
{
    public class HealthbarManager : DrawableGameComponent
    {
        protected List<Healthbar> objects;
        protected int maxObjects;
        protected Texture2D theTexture;

        public HealthbarManager(Game game, ref Texture2D inputTexture, int inputMaxObjects) : base(game)
        {
            theTexture = inputTexture;
            maxObjects = inputMaxObjects;

            // The capacity only presizes the list; the loop fills it to maxObjects. Each Index
            // equals its list position. With inputMaxObjects 0 the pool is empty and addHealthbar
            // always returns -1.
            objects = new List<Healthbar>(inputMaxObjects);
            while (objects.Count < maxObjects)
            {
                Healthbar newObject = new Healthbar(Game, ref theTexture);
                newObject.Initialize();
                objects.Add(newObject);
                newObject.Index = objects.Count - 1;
            }
        }

        /// <summary>
        /// Runs Initialize on every slot again, on top of the call made in the constructor.
        /// </summary>
        public override void Initialize()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Initialize();
            }
            base.Initialize();
        }
        /// <summary>
        /// Linear scan that returns the lowest index with exists false, or -1.
        /// </summary>
        private int FindUsableObject()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists == false)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Example: with slots 0 and 2 in use and slot 1 free, this re-inits slot 1 and returns 1.
        /// </summary>
        public int addHealthbar(Vector2 startPosition, int life, float scale)
        {
            int index = FindUsableObject();
            if (index != -1)
            {
                objects[index].ReInit(startPosition, life, scale);
                objects[index].Index = index;
                return objects[index].Index;
            }
            return -1;
        }

        /// <summary>
        /// Writes into the slot at objectIndex without checking exists; a -1 from a failed
        /// addHealthbar makes the list indexer throw.
        /// </summary>
        public void updateHealthbar(int objectIndex, Vector2 startPosition, int life, float scale)
        {
            objects[objectIndex].ReInit(startPosition, life, scale);
        }

        public void Reset()
        {
        }

        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists == true)
                {
                    objects[i].Update(gameTime);
                }
            }

            base.Update(gameTime);
        }

        public void destroyObject(int objectIndex)
        {
            // A -1 from a failed addHealthbar is ignored here.
            if (objectIndex == -1 || objectIndex > objects.Count)
            {
                return;
            }
            objects[objectIndex].exists = false;
        }

        public Healthbar getHealthbar(int index)
        {
            return objects[index];
        }

        /// <summary>
        /// Returns the pool list itself, so changes made through it affect the manager.
        /// </summary>
        public List<Healthbar> AllObjects
        {
            get
            {
                return objects;
            }
        }

        /// <summary>
        /// Separate HUD pass; the caller decides when it runs relative to Draw.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists == true)
                {
                    objects[i].DrawHUD(gameTime);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists == true)
                {
                    objects[i].Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }
    }
}
