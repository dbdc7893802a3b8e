/*
 * Pooled map obstacle that is either a plain barrier (type 0) or an upgraded floor light (type 1).
 * ReInit revives a slot with a random flip and frame and records the map tile under its position.
 * Update then keeps that tile marked blocked, and destroyObject clears the tile and returns the
 * slot to type 0. upgrade turns a plain barrier into a floor light, which cycles its colour each
 * update and is drawn in two passes: the floor patch in Draw and the sprite in DrawHUD. The ignore
 * list only counts for the first 120 updates after ReInit.
 */
using System;
using System.Collections.Generic;
using SolnoVo.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace SolnoVo
{
    public class Barrier : Sprite
    {
        #region Declarations
        protected Random random;
        public float life;
        private int index;
        protected Game1 game;
        public PlayerIndex playerOwner;
        public bool exists;
        public bool isReserved;
        public bool isPlayerSpawned;
        public int type;
        /// <summary>
        /// Phase of the floor light colour cycle; it rises and falls by 0.2 per update between 0
        /// and just past 1020, with addToColor giving the direction.
        /// </summary>
        public float colorCount;
        /// <summary>
        /// Counts updates since ReInit and stops at 1000, so it cannot overflow however long the
        /// barrier lives; inIgnoreList compares it with 120.
        /// </summary>
        public int ticksSinceSpawn;
        private bool addToColor = true;
        /// <summary>
        /// Indices that inIgnoreList reports as ignored, kept free of duplicates by addToIgnoreList
        /// and emptied by ReInit and destroyObject.
        /// </summary>
        public List<int> ignoreList = new List<int>();
        /// <summary>
        /// Tile found from the position at ReInit; blockTile and unblockTile always act on this
        /// tile.
        /// </summary>
        private MapLocation curTile;
        public bool checkingUpgradeToForcefield = false;
        /// <summary>
        /// Source rectangle of the floor patch drawn under type 1 barriers.
        /// </summary>
        private Rectangle floorLightFrame = new Rectangle(800, 580, 80, 80);
        #endregion Declarations
        #region Constructors
        public Barrier(Game curGame, ref Texture2D theTexture)
            :base(curGame, ref theTexture)
        {
            game = (Game1)curGame;
            texture = theTexture;
            this.Frames = new List<Rectangle>();
            Rectangle frame = new Rectangle();
            frame.Width = 80;
            frame.Height = 80;
            // Builds 21 frames of 80x80 along row 500 with a 40 pixel step between left edges;
            // frame 20 is the floor light sprite and frames 0 to 19 are plain barrier looks.
            for (int i = 0; i < 21; i++)
            {
                frame.X = i * 40;
                frame.Y = 500;
                this.Frames.Add(frame);
            }
            
        }
        #endregion Constructors
        #region Public Methods
        public void ReInit(Vector2 startPosition, float inputRotation, PlayerIndex inputPlayerOwner, bool isReserved, int type, bool isPlayerSpawned)
        {
            this.isPlayerSpawned = isPlayerSpawned;
            checkingUpgradeToForcefield = false;
            ignoreList.Clear();
            ticksSinceSpawn = 0;
            this.type = type;
            this.isReserved = isReserved;
            spriteRotation = inputRotation;
            position = startPosition;
            exists = true;
            life = 50;
            playerOwner = inputPlayerOwner;
            // Picks one of three flips: a value above 2 flips horizontally, above 1 vertically,
            // otherwise none, so each takes about a third of the range.
            float randFlip = Helper.RandomBetween(0, 3);
            if (randFlip> 2)
            {
                spriteEffect = SpriteEffects.FlipHorizontally;
            }
            else if (randFlip > 1)
            {
                spriteEffect = SpriteEffects.FlipVertically;
            }
            else
            {
                spriteEffect = SpriteEffects.None;
            }
            // Plain barriers take a random frame by truncating a value between 0 and 20; any other
            // type uses frame 20.
            if (type == 0)
            {
                activeFrame = (int)Helper.RandomBetween(0, 20);
            }
            else
            {
                activeFrame = 20;
            }
            spriteColor = Color.White;
            spriteScale = .5f;
            currentFrame = frames[activeFrame];
            SetBounds();
            Map m = game.actionScene.map;
            // The tile is recorded here but not blocked; the first Update call marks it blocked.
            curTile = m.GetTile(position);
        }

        public void destroyObject()
        {
            // A second call does nothing, so it cannot clear the tile again once the slot is dead.
            if (!exists)
            {
                return;
            }
            checkingUpgradeToForcefield = false;
            ignoreList.Clear();
            unblockTile();
            exists = false;
            type = 0;
        }

        public bool upgrade()
        {
            // Only a plain barrier can be upgraded: it switches to frame 20, becomes type 1 and
            // emits sparkles at its position. A floor light returns false and is left unchanged.
            if (type == 0)
            {
                checkingUpgradeToForcefield = false;
                activeFrame = 20;
                currentFrame = frames[activeFrame];
                type = 1;
                SparkleParticleSystem particleSystem = (SparkleParticleSystem)game.Services.GetService(typeof(SparkleParticleSystem));
                particleSystem.AddParticles(position);

                return true;
            }
            return false;
        }

        protected void unblockTile()
        {
            Map m = game.actionScene.map;
            m.setTileClear(curTile, true);
        }

        protected void blockTile()
        {
            Map m = game.actionScene.map;
            m.setTileClear(curTile, false);
        }

        public override void Update(GameTime gameTime)
        {
            if (!exists)
            {
                return;
            }
            //collision checks handled in collision manager
            if (ticksSinceSpawn < 1000)
            {
                ticksSinceSpawn ++;
            }
            UpdateTileColor();
            // The tile is cleared while the base sprite updates and marked blocked again
            // afterwards, so a live barrier's tile is blocked after each of its updates.
            this.unblockTile();
            base.Update(gameTime);
            this.blockTile();
        }
        private void UpdateTileColor()
        {
            if (type == 0)
            {
                return;
            }
            // With a step of 0.2 the count takes 5100 updates to climb from 0 past 1020, then as
            // many to fall below 0 again.
            if (addToColor)
            {
                colorCount += .2f;
            }
            else
            {
                colorCount -= 0.2f;
            }
            if (colorCount > (255 * 4))
            {
                addToColor = false;
            }
            if (colorCount < 0)
            {
                addToColor = true;
            }
            // Starts from black with alpha 100; the three colour channels are overwritten below,
            // so only the alpha is kept.
            int alpha = 100;
            spriteColor = new Color(Color.Black, (byte)alpha);
            float intensity = 2;//higher = brighter
            // With intensity 2 the half period is 127.5. Example: colorCount 150 gives 150 % 255 =
            // 150, past 127.5, so B = 255 - 2 * 22.5 = 210 and R = 45; red and blue trade off as
            // the count moves.
            if (colorCount%(255/intensity*2) >= 255/intensity)
            {
                spriteColor.B = (byte)(255 - (intensity * (colorCount % (255 / intensity))));
                spriteColor.R = (byte)(intensity * (colorCount % (255 / intensity)));
            }
            else
            {
                spriteColor.R = (byte)(255 - (intensity * (colorCount % (255 / intensity))));
                spriteColor.B = (byte)(intensity * (colorCount % (255 / intensity)));
            }
            // Green follows a slower wave: colorCount 50 is under 255 within its 510 period, so G
            // = 255 - 50 = 205; at 300 it is past 255, so G = 300 % 255 = 45.
            if ((colorCount % ((255 * 4) / intensity)) >= (255 * 2) / intensity)
            {
                spriteColor.G = (byte)(colorCount % ((255 * 2) / intensity));
            }
            else
            {
                spriteColor.G = (byte)(255 - (colorCount % ((255 * 2) / intensity)));
            }
        }
        public bool inIgnoreList(int index)
        {
            // After 120 updates every index reports false; before that a linear search of the list
            // decides.
            if (ticksSinceSpawn > 2 * 60)
            {
                return false;
            }
            foreach (int i in ignoreList)
            {
                if (i == index)
                {
                    return true;
                }
            }
            return false;
        }
        public void addToIgnoreList(int index)
        {
            // Skips an index already present, so the list holds each index at most once.
            foreach (int i in ignoreList)
            {
                if (i == index)
                {
                    return;//already in list
                }
            }
            ignoreList.Add(index);
        }
        private Vector2 getCenterPoint()
        {
            Vector2 center = new Vector2(this.position.X, this.position.Y);
            return center;
        }
        /// <summary>
        /// Used to find an individual barrier
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch theBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch));
            // Floor lights draw the floor patch at half size, centred on position by the 40,40
            // origin, at layer depth 1; plain barriers draw the sprite itself.
            if (type == 1)//floor light
            {
                theBatch.Draw(texture, position, floorLightFrame, Color.White, 0.0f, new Vector2(40, 40), .5f, SpriteEffects.None, 1.0f);
            }
            if (type == 0)
            {
                base.Draw(gameTime);
            }
            // While anyone is building, a 40x40 owner marker is drawn centred on the barrier and
            // tinted by owner; reserved barriers are black whatever their owner, and an owner
            // outside players one to four stays white.
            if (game.someoneBuilding)
            {
                Rectangle ownerMarkerFrame = new Rectangle(160, 460, 40, 40);
                Color theColor = Color.White;
                if (playerOwner == PlayerIndex.One)
                {
                    theColor = Color.Red;
                }
                if (playerOwner == PlayerIndex.Two)
                {
                    theColor = Color.Blue;
                }
                if (playerOwner == PlayerIndex.Three)
                {
                    theColor = new Color(0,255,0);
                }
                if (playerOwner == PlayerIndex.Four)
                {
                    theColor = Color.Yellow;
                }
                if (isReserved)
                {
                    theColor = Color.Black;
                }
                theBatch.Draw(texture, position, ownerMarkerFrame, theColor, 0f, new Vector2(40 / 2, 40 / 2), 1f, SpriteEffects.None, 1);
            }
        }
        public void DrawHUD(GameTime gameTime)
        {
            // Floor lights draw their sprite, frame 20, only in this pass.
            if (type == 1)
            {
                base.Draw(gameTime);
            }
        }
        #endregion Public Methods
    }
}
