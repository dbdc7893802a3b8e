/*
 * Keeps a fixed pool of EnemyOne objects, created once in the constructor and reused. addNewEnemy
 * revives the first idle slot at a random screen edge, facing the screen centre. Update first
 * kills enemies that are out of life or far off screen, then updates each one. Afterwards it
 * clears the map's enemy tiles and has every living enemy block its tile again, so the map matches
 * this frame's positions. Drawing is split into main sprites, live shadows, dead shadows, dead
 * bodies and HUD; each pass touches only enemies that exist.
 */
#region Using Statements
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
#endregion

namespace SolnoVo
{
    public class EnemyOneManager : Microsoft.Xna.Framework.DrawableGameComponent
    {
        protected List<EnemyOne> objects;
        protected int maxObjects;
        protected Texture2D enemyTexture;
        protected Game1 game;
        /// <summary>
        /// setFrames fills this list with 672 rectangles (6 x 7 x 16).
        /// </summary>
        public List<Rectangle> Frames = new List<Rectangle>();
        protected int level = 1;
        protected int STARTENEMYCOUNT = 100;


        public EnemyOneManager(Game curGame, ref Texture2D theTexture, int inputMaxObjects)
            : base(curGame)
        {
            game = (Game1)curGame;
            enemyTexture = theTexture;
            maxObjects = inputMaxObjects;
            objects = new List<EnemyOne>(inputMaxObjects);

            // The whole pool is built up front. Each enemy's Index is its position in the list,
            // starting at 0.
            while (objects.Count < maxObjects)
            {
                EnemyOne newObject = new EnemyOne(Game, ref enemyTexture, this);
                // Each enemy is initialized here and again by this component's Initialize
                // override.
                newObject.Initialize();
                objects.Add(newObject);

                newObject.Index = objects.Count - 1;
            }

            setFrames();
        }

        public override void Initialize()
        {
            for (int index = 0; index < objects.Count; index++)
            {
                objects[index].Initialize();
            }

            base.Initialize();
        }

        /// <summary>
        /// Picks an edge: side 0 is the left (x 0), 1 is the right (x Width-1), and 2 is the top (y
        /// 0). Every other result lands on the bottom (y Height-1). The int cast truncates, and the
        /// other coordinate is random within the screen.
        /// </summary>
        private Vector2 RandomizeStartPosition()
        {
            Vector2 randomStartPosition = Vector2.Zero;
            int randomSide = (int)Helper.RandomBetween(0, 4);

            if(randomSide == 0)
            {
                randomStartPosition.X = 0;
                randomStartPosition.Y = (int)Helper.RandomBetween(0,game.Height-1);
            }
            else if (randomSide == 1)
            {
                randomStartPosition.X = game.Width - 1;
                randomStartPosition.Y = (int)Helper.RandomBetween(0, game.Height - 1);
            }
            else if (randomSide == 2)
            {
                randomStartPosition.X =  (int)Helper.RandomBetween(0, game.Width - 1);
                randomStartPosition.Y = 0;
            }
            else
            {
                randomStartPosition.X = (int)Helper.RandomBetween(0, game.Width - 1);
                randomStartPosition.Y = game.Height - 1;
            }

            return randomStartPosition;
        }

        /// <summary>
        /// A slot is reusable only if it neither exists nor is stuck. Returns -1 when no slot
        /// qualifies, for example when every enemy is alive.
        /// </summary>
        private int FindUsableObject()
        {
            for (int index = 0; index < objects.Count; index++)
            {
                if (objects[index].exists == false && objects[index].isStuck == false)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// The start position and velocity are computed even when no slot is free; in that case the
        /// request is dropped without any effect.
        /// </summary>
        public void addNewEnemy(int level, bool isBossEnemy)
        {
            int newObjectIndex = FindUsableObject();
            Vector2 randomStartPosition = RandomizeStartPosition();
            Vector2 endZone = new Vector2(game.Width/2, game.Height/2);
            // The velocity toward the centre, scaled by 2, is used only to derive the facing
            // rotation. ReInit is passed the centre point itself.
            Vector2 velocity = Helper.NormalizeVector(randomStartPosition, endZone) * 2.0f;

            float rotation = Helper.RotateToFaceVelocity(velocity);

            if (newObjectIndex != -1)
            {
                objects[newObjectIndex].ReInit(endZone, randomStartPosition, rotation, level, isBossEnemy);
                objects[newObjectIndex].Index = newObjectIndex;
            }
        }

        /// <summary>
        /// Forwards Reset to every pooled enemy, whether or not it currently exists.
        /// </summary>
        public void Reset()
        {
            for (int index = 0; index < objects.Count; index++)
            {
                objects[index].Reset();
            }
        }

        public override void Update(GameTime gameTime)
        {
            //remove if dead
            int index;
            // The kill checks run before each enemy's own Update, so a killed enemy is still
            // updated in the same call.
            for (index = 0; index < objects.Count; index++)
            {
                if(objects[index].life <= 0)
                {
                    objects[index].killCreature();
                }


                // The margin is 200 pixels beyond any edge. For example, with a width of 1280 an
                // enemy is killed once x exceeds 1480.
                if (objects[index].position.X < -200 || objects[index].position.Y < -200 || objects[index].position.X > game.Width+200 || objects[index].position.Y > game.Height+200)
                {
                    objects[index].killCreature();
                }

                objects[index].Update(gameTime);
            }

            base.Update(gameTime);

            // Tiles are cleared and then re-blocked after the update loop, so blocked tiles follow
            // this frame's new positions and none from earlier positions remain.
            game.actionScene.map.clearEnemyTiles();

            for (int cIndex = 0; cIndex < objects.Count; cIndex++)
            {
                // Only enemies that both exist and have life above zero block a tile, the same
                // test numEnemiesAlive uses.
                if (objects[cIndex].exists && objects[cIndex].life > 0)
                {
                    objects[cIndex].blockTile();
                }
            }

        }


        /// <summary>
        /// Each cell is 100x128. X comes from frame (0 to 15) and Y from col (0 to 6). row does not
        /// enter the coordinates, so the same 112 cells are added once per each of the six passes,
        /// and index n and index n+112 give the same rectangle.
        /// </summary>
        private void setFrames()
        {

            Rectangle tempRect;
            tempRect = new Rectangle();
            tempRect.Width = 100;
            tempRect.Height = 128;

            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 7; col++)
                {
                    for (int frame = 0; frame < 16; frame++)
                    {

                        tempRect.X = frame * tempRect.Width;
                        tempRect.Y = col * tempRect.Height;

                        Frames.Add(tempRect);
                    }

                }
			}
 
        }




        public List<EnemyOne> AllObjects
        {
            get { return objects; }
        }

        /// <summary>
        /// Counts enemies that exist and have life above zero; existing enemies with zero life are
        /// not counted.
        /// </summary>
        public int numEnemiesAlive()
        {
            int numLiving = 0;

            foreach (EnemyOne myEnemy in AllObjects)
            {
                if(myEnemy.exists && myEnemy.life > 0)
                {
                    numLiving++;
                }
            }

            return numLiving;
        }
        
        /// <summary>
        /// Every existing enemy is drawn here, including dead ones that DrawDead also visits.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            for (int index = 0; index < objects.Count; index++)
            {
                if (objects[index].exists)
                {
                    objects[index].Draw(gameTime);
                }
            }
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws shadows for enemies that exist and are not dead; DrawDeadShadow covers the
        /// existing dead ones.
        /// </summary>
        public void DrawLiveShadow()
        {
            for (int index = 0; index < objects.Count; index++)
            {
                if (objects[index].exists && objects[index].isDead == false)
                {
                    objects[index].DrawShadow();
                }
            }
        }

        public void DrawDeadShadow()
        {
            for (int index = 0; index < objects.Count; index++)
            {
                if (objects[index].exists && objects[index].isDead == true)
                {
                    objects[index].DrawShadow();
                }
            }
        }

        /// <summary>
        /// Calls DrawDead on every existing enemy, living or dead; each enemy decides what that
        /// call draws.
        /// </summary>
        public void DrawDead(GameTime gameTime)
        {
            for (int index = 0; index < objects.Count; index++)
            {
                if (objects[index].exists)
                {
                    objects[index].DrawDead(gameTime);
                }
            }

        }

        public void DrawHUD(GameTime gameTime)
        {
            for (int index = 0; index < objects.Count; index++)
            {
                if (objects[index].exists)
                {
                    objects[index].DrawHUD(gameTime);
                }
            }
        }
    }
}
