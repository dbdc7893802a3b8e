/*
 * Keeps a fixed pool of LightSource objects and hands out slot indices that callers later use to
 * move, recolour or remove a light. The addNewLight overloads arm the first free slot through
 * ReInit and return its index, or -1 when every slot is taken. updateLight re-arms a given slot in
 * place. Update counts each light's life down by one per frame and frees the slot when it reaches
 * zero, so a light given a negative life is not timed out by Update and stays until destroyLight
 * or Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SolnoVo
{
    public class LightEngine : DrawableGameComponent
    {
        /// <summary>
        /// A light's position in this list is the handle that addNewLight returns and that
        /// updateLight and destroyLight take.
        /// </summary>
        public List<LightSource> lights;
        protected int maxObjects;
        protected Texture2D lightTexture;
        private Game1 game;

        // init
        public LightEngine(Game curGame, ref Texture2D theTexture, int inputMaxObjects)
            : base(curGame)
        {
            game = (Game1)curGame;
            lightTexture = theTexture;
            maxObjects = inputMaxObjects;
            // init our array of lights up to our max number of objects
            // these are not uninitialized objects until they have ReInit called
            lights = new List<LightSource>(inputMaxObjects);
            while (lights.Count < maxObjects)
            {
                // Lights are not initialised here, and this engine's Initialize does not touch
                // them either.
                LightSource tempLight = new LightSource(game, ref lightTexture);
                lights.Add(tempLight);
                tempLight.Index = lights.Count - 1;
            }
        }
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            for (int i = 0; i < lights.Count; i++)
            {
                // Worked example: a light armed with life 3 goes to 2, 1 and 0 and is freed on the
                // third update. A light with life -1 is never decremented.
                if (lights[i].life > 0)
                {
                    lights[i].life--;
                }
                // Slots whose life is already 0 match on every later frame as well and have exists
                // cleared again.
                if (lights[i].life == 0)
                {
                    destroyLight(i);

                }
            }
            base.Update(gameTime);
        }
        public List<LightSource> AllObjects
        {
            get { return lights; }
        }
        #region CreateLights
        // finds an unused lighting container
        private int FindUsableObject()
        {
            for (int i = 0; i < lights.Count; i++)
            {
                if (!lights[i].exists)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Defaults startLife to -1, which Update never counts down.
        /// </summary>
        public int addNewLight(Color color, float range, Vector2 position)
        {
            return addNewLight(color, range, position, -1);
        }
        /// <summary>
        /// Returns the slot index of the armed light. When the pool is full nothing is armed and -1
        /// is returned.
        /// </summary>
        public int addNewLight(Color color, float range, Vector2 position, int startLife)
        {
            int lightToUse = FindUsableObject();
            if(lightToUse != -1)
            {

                // This path arms the light with rotation 0, the given startLife and a false final
                // flag.
                lights[lightToUse].ReInit(color, range, position, 0, startLife, false);
                lights[lightToUse].Index = lightToUse;
                return lights[lightToUse].Index;
            }
            return -1;
        }
        public int addNewLight(Color color, float range, Vector2 position, int type, float rotation)
        {
            return addNewLight(color, range, position, type, rotation, -1);
        }
        public int addNewLight(Color color, float range, Vector2 position, int type, float rotation, int startLife)
        {
            int lightToUse = FindUsableObject();
            if (lightToUse != -1)
            {
                // Type 1 selects a true final flag for ReInit; any other type selects false.
                if (type == 1)
                {
                    lights[lightToUse].ReInit(color, range, position, rotation, true);
                }
                else
                {
                    lights[lightToUse].ReInit(color, range, position, rotation, false);
                }
               
                lights[lightToUse].Index = lightToUse;
                return lights[lightToUse].Index;
            }
            return -1;
        }
        #endregion CreateLights
        #region UpdateLights
        /// <summary>
        /// The slot is re-armed whether or not it is in use, with rotation 0 and a false flag.
        /// </summary>
        public void updateLight(int lightIndex, Color color, float range, Vector2 position)
        {
            lights[lightIndex].ReInit(color, range, position, 0, false);
        }
        public void updateLight(int lightIndex, Color color, float range, Vector2 position, int type, float rotation)
        {
            if (type == 1)
            {
                lights[lightIndex].ReInit(color, range, position, rotation, true);
            }
            else
            {
                lights[lightIndex].ReInit(color, range, position, rotation, false);
            }

        }
        #endregion UpdateLights
        #region UpdateObjects
        public void destroyLight(int lightIndex)
        {
            // -1, the failure result of addNewLight, and indices past the end of the pool are
            // ignored.
            if (lightIndex == -1 || lightIndex >= lights.Count)
            {
                return;
            }
            lights[lightIndex].exists = false;
        }
        /// <summary>
        /// Reset frees slots through destroyObject, while Update and destroyLight only clear
        /// exists.
        /// </summary>
        public void Reset()
        {
            //reset game objects here
            for (int i = 0; i < lights.Count; i++)
            {
                lights[i].destroyObject();
            }
        }
        #endregion UpdateObjects
        #region DrawObjects
        /// <summary>
        /// The engine draws nothing of its own here.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        #endregion DrawObjects
    }
}
