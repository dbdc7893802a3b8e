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
    /// <summary>
    /// A player-built tower that marks its map tile as blocked and fires homing rockets through
    /// the RocketManager at the closest enemy it can see within range. Each level from 0 to 3
    /// hits harder, with a wider blast and a shorter reload.
    /// </summary>
    public class RocketTower : Sprite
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
        public int level;
        public int ticksSinceSpawn;
        public List<int> ignoreList = new List<int>();
        private MapLocation curTile;
        private int fireCooldown;
        private int drawRangeCount;
        private float range = 150f;
        private float rocketSpeed = 5f;
        private Rectangle baseFrame = new Rectangle(320, 1260, 80, 80);
        // The bomb's blast circle, scaled to the range.
        private Rectangle rangeFrame = new Rectangle(300, 900, 80, 80);
        #endregion Declarations
        #region Constructors
        public RocketTower(Game curGame, ref Texture2D theTexture)
            :base(curGame, ref theTexture)
        {
            game = (Game1)curGame;
            texture = theTexture;
            this.Frames = new List<Rectangle>();
            Rectangle frame = new Rectangle();
            frame.Width = 80;
            frame.Height = 80;
            // One turret frame for each level, 0 to 3, along row 1260.
            for (int i = 0; i < 4; i++)
            {
                frame.X = i * 80;
                frame.Y = 1260;
                this.Frames.Add(frame);
            }
        }
        #endregion Constructors
        #region Public Methods
        /// <summary>
        /// Reactivates a pooled tower at level 0; the tile under startPosition is cached here and
        /// blocked from the next Update on.
        /// </summary>
        public void ReInit(Vector2 startPosition, float inputRotation, PlayerIndex inputPlayerOwner, bool isReserved, bool isPlayerSpawned)
        {
            this.isPlayerSpawned = isPlayerSpawned;
            ignoreList.Clear();
            ticksSinceSpawn = 0;
            this.isReserved = isReserved;
            spriteRotation = inputRotation;
            position = startPosition;
            exists = true;
            life = 50;
            playerOwner = inputPlayerOwner;
            level = 0;
            fireCooldown = 0;
            drawRangeCount = 0;
            activeFrame = level;
            spriteColor = Color.White;
            spriteScale = .5f;
            currentFrame = frames[activeFrame];
            SetBounds();
            Map m = game.actionScene.map;
            curTile = m.GetTile(position);
        }

        /// <summary>
        /// Safe to call more than once; only the first call frees the tile.
        /// </summary>
        public void destroyObject()
        {
            if (!exists)
            {
                return;
            }
            ignoreList.Clear();
            unblockTile();
            exists = false;
        }

        /// <summary>
        /// Raises the level by one up to 3; false when the tower is already at the top.
        /// </summary>
        public bool upgrade()
        {
            if (level < 3)
            {
                level++;
                activeFrame = level;
                currentFrame = frames[activeFrame];
                SparkleParticleSystem particleSystem = (SparkleParticleSystem)game.Services.GetService(typeof(SparkleParticleSystem));
                particleSystem.AddParticles(position);

                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the range circle; called every frame a player's build cursor is on the tower, and
        /// it fades out over 30 updates once the cursor leaves.
        /// </summary>
        public void resetDrawRange()
        {
            drawRangeCount = 30;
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
            if (drawRangeCount > 0)
            {
                drawRangeCount--;
            }
            fireRocket();
            // As with the barrier, the tile is freed around base.Update and blocked again
            // afterwards.
            this.unblockTile();
            base.Update(gameTime);
            this.blockTile();
        }

        /// <summary>
        /// When reloaded, turns to the target and launches one rocket from the turret's tip. The
        /// rocket is not player owned, so it blows up after flying 80 pixels if it has not hit.
        /// </summary>
        private void fireRocket()
        {
            if (fireCooldown > 0)
            {
                fireCooldown--;
                return;
            }
            EnemyOne target = findTarget();
            if (target == null)
            {
                return;
            }
            spriteRotation = Helper.RotateToFaceVelocity(Helper.NormalizeVector(position, target.position));
            Vector2 leadPoint = Helper.RotatePoints(position, spriteRotation, new Vector2(position.X, position.Y - (currentFrame.Height * spriteScale) / 2));
            Vector2 rocketVelocity = rocketSpeed * Helper.RotationToVector2(spriteRotation);

            RocketManager rm = (RocketManager)Game.Services.GetService(typeof(RocketManager));
            // Level 0 to 3 gives damage 1 to 2.5 times and a blast 1 to 1.75 times as wide.
            rm.addBulletBasic(rocketVelocity, leadPoint, spriteRotation, playerOwner, target, false, isReserved, 1f + .5f * level, 1f + .25f * level);

            // 60 updates between rockets at level 0, 30 at level 3.
            fireCooldown = 60 - 10 * level;
        }

        /// <summary>
        /// The closest living enemy within range that can be seen; at night only the ones a light
        /// has revealed. Null when there is none.
        /// </summary>
        private EnemyOne findTarget()
        {
            EnemyOneManager enemies = (EnemyOneManager)Game.Services.GetService(typeof(EnemyOneManager));
            EnemyOne closest = null;
            float closestDistance = range;
            foreach (EnemyOne creature in enemies.AllObjects)
            {
                if (creature.exists && !creature.isDead && creature.life > 0 && creature.isVisible())
                {
                    float distance = Vector2.Distance(position, creature.position);
                    if (distance <= closestDistance)
                    {
                        closest = creature;
                        closestDistance = distance;
                    }
                }
            }
            return closest;
        }

        /// <summary>
        /// The ignore list only counts for the first 120 ticks after spawning; after that this
        /// always returns false.
        /// </summary>
        public bool inIgnoreList(int index)
        {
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
        /// <summary>
        /// Keeps the list free of duplicates.
        /// </summary>
        public void addToIgnoreList(int index)
        {
            foreach (int i in ignoreList)
            {
                if (i == index)
                {
                    return;//already in list
                }
            }
            ignoreList.Add(index);
        }
        /// <summary>
        /// Used to find an individual tower
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        /// <summary>
        /// The tower's base plate, drawn on the ground under the turret.
        /// </summary>
        public void DrawGround(GameTime gameTime)
        {
            SpriteBatch theBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch));
            theBatch.Draw(texture, position, baseFrame, Color.White, 0.0f, new Vector2(40, 40), .5f, SpriteEffects.None, 1.0f);
        }
        /// <summary>
        /// The range circle while a build cursor is on the tower, fading with drawRangeCount.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            if (drawRangeCount > 0)
            {
                SpriteBatch theBatch = (SpriteBatch)base.Game.Services.GetService(typeof(SpriteBatch));
                theBatch.Draw(texture, position, rangeFrame, new Color(Color.White, (byte)(drawRangeCount * 2)), 0.0f, new Vector2(40, 40), range * 2 / 80, SpriteEffects.None, 1.0f);
            }
        }
        #endregion Public Methods
    }
}
