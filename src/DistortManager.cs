/*
 * Fixed-size pool of DistortShader objects, all created and initialised in the constructor.
 * addShader claims the first slot whose shader does not exist and returns its index, which callers
 * then pass to updateShader to move the shader or set its life. Each Update sends shaders whose
 * life has reached zero to destroyObject and updates the existing ones. Draw and DrawHUD render
 * only existing shaders, and Reset frees every slot at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace SolnoVo
{
    public class DistortManager : DrawableGameComponent
    {
        #region Declarations
        protected List<DistortShader> objects;
        protected int maxObjects;
        protected Effect theEffect;
        #endregion Declarations
        #region Constructors
        public DistortManager(Game game, ref Effect ripple, int inputMaxObjects)
            : base(game)
        {
            theEffect = ripple;
            maxObjects = inputMaxObjects;
            objects = new List<DistortShader>(inputMaxObjects);

            // Each shader's Index is its position in the list, which is how addShader and
            // updateShader address it.
            while (this.objects.Count < maxObjects)
            {
                DistortShader shader = new DistortShader(Game, ref theEffect );
                shader.Initialize();
                this.objects.Add(shader);
                shader.Index = this.objects.Count - 1;
            }
        }
        #endregion Constructors

        #region Initialization
        public override void Initialize()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].Initialize();
            }
            base.Initialize();
        }
        #endregion Initialization

        #region Update and Draw
        /// <summary>
        /// Linear scan from slot 0 that returns -1 when every shader exists, so the lowest free
        /// slot is reused first.
        /// </summary>
        private int FindUsableObject()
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
        /// Returns the slot index, or -1 when the pool is full; callers keep the index to update
        /// the shader later. Example: with slots 0 and 1 in use and slot 2 free, the shader in slot
        /// 2 is reinitialised and 2 is returned.
        /// </summary>
        public int addShader(Vector2 startPosition, float range, int type)
        {
            int index;
            //locate a free object slot
            index = FindUsableObject();
            if (index != -1)
            {
                // valid index returned, "create" an object
                objects[index].ReInit(startPosition, range, type);
                objects[index].Index = index;
                return objects[index].Index;

            }
            else
            {
                // no valid index returned, cannot create object
                return -1;
            }
        }

        public void updateShader(int index, Vector2 startPosition, int life)
        {
            // Out of range indices, including the -1 that addShader returns when full, are
            // ignored.
            if (index < objects.Count && index >= 0)
            {
                objects[index].updateShader(startPosition, life);
            }
        }

        /// <summary>
        /// Marks every slot free without calling destroyObject, so the shaders keep their other
        /// state until they are reused.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < objects.Count; i++)
            {
                objects[i].exists = false;
            }
        }

        public override void Update(GameTime gameTime)
        { // loops through all potential objects
            for (int i = 0; i < objects.Count; i++)
            {
                // Shaders whose life has reached zero go to destroyObject first, ahead of the
                // exists check that decides whether to update them.
                if (objects[i].life <= 0)
                {
                    objects[i].destroyObject();

                }
                // if object exists, update it appropriately
                if (objects[i].exists)
                {
                    objects[i].Update(gameTime);

                    // not moving, so no need to update position
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Hands out the pool list itself, so callers see and can change the same shaders the
        /// manager updates.
        /// </summary>
        public List<DistortShader> AllObjects
        {
            get
            {
                return objects;
            }
        }

        /// <summary>
        /// Counts slots in use by a full scan; the result lies between 0 and maxObjects.
        /// </summary>
        public int NumExistingObjects()
        {
            int numObjects = 0;
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                {
                    numObjects++;
                }
            }
            return numObjects;
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                {
                    objects[i].Draw(gameTime);
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// HUD pass for existing shaders, called by the owner apart from the component's own Draw.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].exists)
                {
                    objects[i].DrawHUD(gameTime);
                }
            }
            base.Draw(gameTime);
        }
        #endregion Update and Draw
    }
}
