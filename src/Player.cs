/*
 * Runs one player's marine. Each Update finishes any build still waiting on a path check, keeps
 * the laser loop sound in step with the laser gun, refreshes the health bar and walk cycle, reads
 * gamepad, keyboard or AI input, advances timed powers and the stuck counter, then calls the base
 * sprite's Update. Outside build mode, input moves, aims, fires, throws flares and changes weapon;
 * in build mode it moves a tile cursor and places, sells or upgrades barriers and towers. A
 * placement must first pass checkPathsToObjective, which can spread a search over many frames on a
 * shared path finder while attemptingToBuild records which build method Update should call again.
 * Drawing happens only through separate ground, shadow, base, HUD and shield passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SolnoVo
{
    /// <summary>
    /// The base sprite's position, spriteRotation, spriteScale, currentFrame and curBounds hold the
    /// turret's placement. The lights, health bar, shield ripple and laser beam live in shared
    /// managers and are reached through the integer handles kept below, where -1 means none is
    /// held.
    /// </summary>
    public class Player : SolnoVo.Core.Sprite
    {
        //power dealings
        public bool isSpreaderPower = false;
        /// <summary>
        /// Frames left on the spreader power. Each pickup adds 1200, so pickups stack. updatePower
        /// counts it down only on frames when the spreader is the gun in use, so a spreader that is
        /// held but not chosen keeps its time.
        /// </summary>
        protected int spreaderCooldown = 0;
        public bool isRocketPower = false;
        /// <summary>
        /// Rocket power time in frames. It stacks by 1200 per pickup and is counted down under the
        /// same rule as the spreader.
        /// </summary>
        protected int rocketCooldown = 0;
        public bool isLaserPower = false;
        /// <summary>
        /// Laser power time in frames, 400 per pickup. Besides ending the power, Update reads it:
        /// once it is zero, any live laser beam is destroyed.
        /// </summary>
        protected int laserCooldown = 0;
        public bool isShieldPower = false;
        /// <summary>
        /// Shield time in frames, 600 per pickup. While it runs, damage is ignored and collisions
        /// use the round test in CheckCollision. It also sets the shield's fade and colour cycle in
        /// DrawShield and is passed to the distortion shader every frame.
        /// </summary>
        protected int shieldCooldown = 0;
        /// <summary>
        /// Handle from DistortManager.addShader for the shield ripple. It is -1 until the first
        /// shield pickup; after that, updatePower moves that same shader to the player each frame.
        /// </summary>
        protected int shieldIndex = -1;
        public bool isBombPower = false;
        /// <summary>
        /// Frames until the current bomb drops, 240 per bomb. DrawHUD shows it as a seconds
        /// countdown.
        /// </summary>
        protected int bombCooldown = 0;
        /// <summary>
        /// Bombs picked up while one was already counting down. Each drops 240 frames after the
        /// previous one, so three quick pickups give drops at 240, 480 and 720 frames, after which
        /// isBombPower turns off.
        /// </summary>
        protected int bombsQueued = 0;

        //state
        public bool exists = true;
        /// <summary>
        /// Position and move vector from just before the latest revert call. undoRevert uses them
        /// to cancel that revert.
        /// </summary>
        protected Vector2 preRevertPosition;
        protected Vector2 preRevertMoveVector;
        /// <summary>
        /// Position at the start of this frame's movement. HandleInput, HandleInputGamepad and
        /// UpdateAIMove record it before moving, and the revert methods move the player back to it.
        /// </summary>
        public Vector2 prevPosition;
        protected bool prevCheckedClear = true;

        //player specific
        public PlayerIndex playerIndex;

        //movement
        protected float MOVEMENTSPEED = 4f;
        /// <summary>
        /// Frames of half speed left. damagePlayer sets it to 10 on a hit in Survival, Update
        /// counts it down, and MovePlayer halves MOVEMENTSPEED while it is above zero.
        /// </summary>
        public int slowdown = 0;

        //build stuff
        public bool buildMode = false;
        /// <summary>
        /// Centre of the 40-pixel tile under the build cursor, recomputed by updateBuildTile.
        /// Buildings are placed here, and path checks treat this tile as blocked. For example, a
        /// cursor at (95, 130) gives (100, 140).
        /// </summary>
        protected Vector2 tileBasedBuildPosition;
        /// <summary>
        /// Free cursor position in pixels. It moves by a whole tile on a new press and by small
        /// steps while a direction is held; updateBuildTile clamps it to the screen and snaps it to
        /// tileBasedBuildPosition.
        /// </summary>
        protected Vector2 buildPosition;
        protected MapLocation prevCheckedTile;
        /// <summary>
        /// Tint of the build highlight. It is blue when the tile can be built on and red when it
        /// can't; green, shown when the tile holds one of this player's own buildings, takes
        /// priority over both.
        /// </summary>
        protected Color buildTileColor;
        /// <summary>
        /// True while that cursor direction is held. The first frame of a press jumps the cursor a
        /// whole tile from the current tile centre, and later frames creep a few pixels, so a tap
        /// moves exactly one tile.
        /// </summary>
        protected bool buildMoveLockUp = false;
        protected bool buildMoveLockDown = false;
        protected bool buildMoveLockLeft = false;
        protected bool buildMoveLockRight = false;
        /// <summary>
        /// Set while the matching build button is held. BuildLocked checks all four, so each press
        /// builds once, and no other build button acts until every one of them is released.
        /// </summary>
        protected bool buildLockA = false;
        protected bool buildLockB = false;
        protected bool buildLockX = false;
        protected bool buildLockY = false;

        protected float thumbstickMaxDisplacement = 0f;

        //walk animation
        private List<Rectangle> walkFrames;
        /// <summary>
        /// Source rectangle in marineTexture for the legs. It is chosen each frame from walkFrames
        /// by activeWalkFrame.
        /// </summary>
        protected Rectangle currentWalkFrame;
        protected Vector2 moveVector;
        protected float moveRotation = 0f;
        /// <summary>
        /// Angle the legs are drawn at. It is the direction of movement, turned by pi when walking
        /// backwards relative to the aim.
        /// </summary>
        protected float walkRotation = 0f;
        /// <summary>
        /// Whether the walk cycle steps forward or in reverse. Update runs updateWalkAnimation
        /// before updateWalkRotation, so the animation uses the value set on the previous frame.
        /// </summary>
        protected bool walkForward = false;

        //stuck lock
        protected bool isStuck = false;
        /// <summary>
        /// Counts playerStuck calls made while not stuck, up to 20; the calls need not be on
        /// consecutive frames. At 20, isStuck is set and updateStuckPlayer counts back down by one
        /// per frame, so each stuck spell lasts 20 frames.
        /// </summary>
        protected int stuckCount = 0;

        //health
        protected int healthbarIndex = -1;
        /// <summary>
        /// Frames the health bar stays visible. damagePlayer sets 120 on any change to life, and
        /// updateHealthbar counts it down and hides the bar at zero.
        /// </summary>
        protected int healthbarDisplayDuration = 0;
        /// <summary>
        /// Both the cap on life and the 100% mark of the health bar. The constructor and Reset set
        /// life to it, so the 100 that life is declared with is never seen.
        /// </summary>
        private float startingLife = 500f;
        public float life = 100f;
        /// <summary>
        /// Scales the damage of every bullet and rocket this player fires. Reset returns it to 1.
        /// </summary>
        public float damageMultiplier = 1f;
        /// <summary>
        /// Prices in money. Upgrade costs are charged once per level. A sale refunds the build cost
        /// plus the upgrade cost times the building's level, so selling returns everything spent on
        /// that building.
        /// </summary>
        public int BARRIERCOST = 200;
        public int ICECOST = 2000;
        public int ROCKETCOST = 2000;
        public int LASERCOST = 6000;
        public int BARRIERUPGRADECOST = 4000;
        public int ICEUPGRADECOST = 1500;
        public int ROCKETUPGRADECOST = 1500;
        public int LASERUPGRADECOST = 4500;
        /// <summary>
        /// Price labels for the build tooltip, stored as fixed text. The numbered ones equal the
        /// refund at that level; for example, ICECOST2_STRING is 2000 + 2 × 1500 = 5000. Changing a
        /// cost therefore means changing its labels too.
        /// </summary>
        private static string BARRIERCOST_STRING = "$200";
        private static string ICECOST_STRING = "$2000";
        private static string ROCKETCOST_STRING = "$2000";
        private static string LASERCOST_STRING = "$6000";
        private static string BARRIERCOST1_STRING = "$4200";
        private static string ICECOST1_STRING = "$3500";
        private static string ROCKETCOST1_STRING = "$3500";
        private static string LASERCOST1_STRING = "$10500";
        private static string ICECOST2_STRING = "$5000";
        private static string ROCKETCOST2_STRING = "$5000";
        private static string LASERCOST2_STRING = "$15000";
        private static string ICECOST3_STRING = "$6500";
        private static string ROCKETCOST3_STRING = "$6500";
        private static string LASERCOST3_STRING = "$19500";
        private static string BARRIERUPGRADECOST_STRING = "$4000";
        private static string ICEUPGRADECOST_STRING = "$1500";
        private static string ROCKETUPGRADECOST_STRING = "$1500";
        private static string LASERUPGRADECOST_STRING = "$4500";
        /// <summary>
        /// Refund and upgrade labels for the building under the cursor. handleExistingBuilding
        /// writes them whenever it finds one, and DrawBuildTooltip reads them only while
        /// ableToUpgrade is true, which is exactly when they were just written.
        /// </summary>
        private string sell_string = "";
        private string upgrade_string = "";

        //frames
        private Rectangle shieldFrame = new Rectangle(200, 900, 80, 80);
        private Rectangle laserTooltipFrame = new Rectangle(100, 660, 60, 40);
        private Rectangle buildFrame = new Rectangle(0, 460, 40, 40);
        private Rectangle buildOuterFrame = new Rectangle(40, 460, 40, 40);
        private Rectangle muzzleFlashFrame = new Rectangle(650, 0, 50, 100);

        //targeting
        protected Vector2 rotationComponents = new Vector2(0, 0);

        //Light Effect
        protected int lightIndex = -1;
        protected int glowLightIndex = -1;

        //gun settings
        public int gunType = 0;
        /// <summary>
        /// When true, basic and spreader shots go to BulletManager as charged, and the gun waits 30
        /// frames instead of 10.
        /// </summary>
        protected bool chargedShot = false;

        //misc game specific
        protected Game1 game;

        //flare
        protected int maxFlaresAvailable = 0;
        /// <summary>
        /// Flares that can be thrown now, kept between 0 and maxFlaresAvailable. spawnFlare spends
        /// one and newFlareAvailable returns one, capped at the maximum.
        /// </summary>
        public int curFlaresAvailable = 0;

        //AI
        public bool isAI = false;
        /// <summary>
        /// The most the AI turns its aim in one frame, in radians.
        /// </summary>
        private float defaultMaxRotation = 0.15f;
        protected Vector2 moveVectorAI = Vector2.Zero;
        /// <summary>
        /// Enemy the AI aims at. It is dropped when it stops existing, becomes invisible or runs
        /// out of life. It is also passed to every rocket this player fires, so for a human player
        /// it is normally null.
        /// </summary>
        private EnemyOne curTarget = null;
        /// <summary>
        /// Frames before the AI may search for a target again. Each search sets it to a random
        /// 10–120, whether or not an enemy was found.
        /// </summary>
        private int findTargetCooldown = 0;
        /// <summary>
        /// moveCooldown is frames until the AI picks a new random walk; moveTimeLeft is frames of
        /// walking left on the current one.
        /// </summary>
        protected int moveCooldown = 0;
        protected int moveTimeLeft = 0;

        //gun
        protected bool gunEnabled = true;
        /// <summary>
        /// Frames until gunEnabled comes back. While it is above zero and the laser gun is
        /// selected, Update keeps the laser loop sound playing.
        /// </summary>
        protected int gunCooldown = 0;
        /// <summary>
        /// Frames since the laser gun last had a cooldown running. When it reaches 5, the laser
        /// loop sound is stopped.
        /// </summary>
        protected int soundCooldown = 0;

        //laser
        protected int laserIndex = -1;

        //flare
        protected bool flareAllowed = true;

        //skip button
        protected bool skipAllowed = true;

        //build
        protected int buildCooldown = 0;

        //pathfinding/interference between player options
        protected int curPathFinderIndex = -1;
        /// <summary>
        /// While this is not -1, a build is waiting on its path check, and Update calls the
        /// matching build method again each frame with continued set.
        /// </summary>
        protected int attemptingToBuild = -1; //0-barrier, 1-rocket, 2-ice, 3-laser, 4-upgrade
        /// <summary>
        /// False while a Survival path check still has players or forcefields left to test. Update
        /// keeps retrying the pending build until it is true again.
        /// </summary>
        protected bool pathToObjectiveCheckComplete = true;
        /// <summary>
        /// True while a search on the path finder at curPathFinderIndex is spread over frames. That
        /// finder stays locked meanwhile; the search's end, Reset and destroyObject each unlock it.
        /// </summary>
        protected bool pathfindingInProgress = false;
        /// <summary>
        /// Cursor of the Survival path check. curPlayerPathCheck 1–4 is the player whose path is
        /// tested, and 5 means all players passed. curBarrierPathCheck indexes BarrierManager's
        /// objects. curForcefieldPathCheck 1–4 picks the left, right, upper or lower side of the
        /// current forcefield, with 0, 5 and 6 as stepping stages.
        /// </summary>
        protected int curPlayerPathCheck = 1;
        protected int curBarrierPathCheck = 1;
        protected int curForcefieldPathCheck = 0;
        protected bool playerToCheck = false;
        /// <summary>
        /// Becomes false when a weapon-change press is handled and true again when that button or
        /// key is released, so holding it changes weapon only once.
        /// </summary>
        protected bool changeWeaponAllowed = true;
        /// <summary>
        /// Barrier picked by handleExistingBuilding for upgradeBarrier. It is kept while the
        /// upgrade's path check runs over later frames, and Update's retries reuse it.
        /// </summary>
        protected Barrier barrierToUpgrade = null;

        /// <summary>
        /// Movement limits for the player. KeepInBound reads Width and Height as the right and
        /// bottom edges, not as sizes. For a 1280-wide screen, Left is 38 and Width 1242, so X is
        /// held between 38 and 1241.
        /// </summary>
        protected Rectangle screenBounds;

        protected SpriteFont font;

        /// <summary>
        /// money is spent on builds and upgrades and refunded on sales. score only grows, through
        /// receiveMoney.
        /// </summary>
        public float money = 0f;
        public float score = 0f;

        //gameplay animation
        public int shotFired = 0;
        public int Index;

        /// <summary>
        /// Index into walkFrames, kept within 0–29. Frame 9 is the standing pose, used whenever the
        /// player isn't moving.
        /// </summary>
        protected int activeWalkFrame = 9;

        /// <summary>
        /// Sheet holding the legs' walk cycle. The turret, effects and HUD art come from the base
        /// sprite's texture.
        /// </summary>
        protected Texture2D marineTexture;

        /// <summary>
        /// Fills walkFrames with the 30 leg frames of marineTexture, row by row over 6 rows of 5,
        /// so list index = row × 5 + column. Columns are 58.8 pixels apart, truncated, so column 3
        /// starts at x 176, and every frame is 59 × 60. The standing frame 9 is therefore row 1,
        /// column 4, at (235, 60).
        /// </summary>
        private void setFrames()
        {
            Rectangle theFrame = new Rectangle();

            float xEachFrame = 58.8f;
            float yEachFrame = 60f;

            theFrame.Width = 59;
            theFrame.Height = 60;

            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    theFrame.X = (int)(j * xEachFrame);
                    theFrame.Y = (int)(i * yEachFrame);

                    walkFrames.Add(theFrame);
                }
            }
        }

        /// <summary>
        /// Creates a player at the screen centre, using the turret frame for its PlayerIndex: four
        /// 30 × 96 strips side by side at y 903, one per player. It registers a single health bar
        /// and keeps its handle for the player's lifetime, fills life, and fixes the movement
        /// limits. walkFrames must exist before setFrames fills it.
        /// </summary>
        public Player(Game curGame, ref Texture2D theTexture, ref Texture2D marine, PlayerIndex inputPlayerID, SpriteFont font)
            : base(curGame, ref theTexture)
        {
            this.font = font;
            this.spriteDepth = 0.81f;
            this.playerIndex = inputPlayerID;
            Rectangle turretRect = Rectangle.Empty;

            // Picks the player's turret frame
            if (playerIndex == PlayerIndex.One)
            {
                turretRect = new Rectangle(30 * 0, 903, 30, 96);
            }

            if (playerIndex == PlayerIndex.Two)
            {
                turretRect = new Rectangle(30 * 1, 903, 30, 96);
            }

            if (playerIndex == PlayerIndex.Three)
            {
                turretRect = new Rectangle(30 * 2, 903, 30, 96);
            }

            if (playerIndex == PlayerIndex.Four)
            {
                turretRect = new Rectangle(30 * 3, 903, 30, 96);
            }

            // curGame must be a Game1, or this cast throws. game supplies the screen size, sounds,
            // game type and map for the rest of the class.
            this.game = (Game1)curGame;
            this.texture = theTexture;
            this.marineTexture = marine;
            this.position = new Vector2(game.Width / 2, game.Height / 2);
            this.playerIndex = inputPlayerID;
            Frames = new List<Rectangle>();
            walkFrames = new List<Rectangle>();
            currentFrame = turretRect;
            moveVector = Vector2.Zero;
            prevCheckedTile = new MapLocation(1, 1);
            Frames.Add(turretRect);
            setFrames();
            activeFrame = 0;

            life = startingLife;

            // This is the only health bar the player ever gets. Reset and destroyObject hide it
            // rather than remove it, and updateHealthbar shows it again after any change to life.
            HealthbarManager hbm = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
            healthbarIndex = hbm.addHealthbar(Vector2.Zero, 0, 0.8f);
            hbm.getHealthbar(healthbarIndex).isVisible = false;
            healthbarDisplayDuration = 0;

            spriteRotation = 0f;

            // Both edges are 3% in from the screen sides. Width and Height are set to the far
            // edges, not to sizes, because KeepInBound compares against them directly.
            screenBounds = new Rectangle((int)(game.Width * 0.03f), (int)(game.Height * 0.03f), game.Width - (int)(game.Width * 0.03f), game.Height - (int)(game.Height * 0.03f));
            SetBounds();
            prevPosition = position;
        }

        /// <summary>
        /// Puts the player back to the start of a game. It stops the laser loop, releases a path
        /// finder left mid-search, hides the bar, destroys both lights, places the player by index,
        /// and clears powers, the path check cursor, money, score, life, gun type and the muzzle
        /// flash. Any pending build is dropped because attemptingToBuild is cleared and the search
        /// flag is turned off.
        /// </summary>
        public void Reset()
        {
            attemptingToBuild = -1;
            damageMultiplier = 1f;
            bombsQueued = 0;
            game.soundLoopInstance[1].Stop();
            laserIndex = -1;

            // A search left running still holds its finder locked. Unlocking it here lets other
            // searches reserve that finder again.
            if (pathfindingInProgress)
            {
                pathfindingInProgress = false;
                PathFinderManager pfm;
                pfm = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));
                pfm.pathFinders[curPathFinderIndex].isLocked = false;
            }

            HealthbarManager hbm = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
            hbm.getHealthbar(healthbarIndex).isVisible = false;

            // Destroying the lights is enough: updatePlayerLight creates fresh ones on the next
            // Update, because the handles are -1.
            if (lightIndex != -1)
            {
                LightEngine le = (LightEngine)Game.Services.GetService(typeof(LightEngine));
                le.destroyLight(lightIndex);
                lightIndex = -1;
            }

            if (glowLightIndex != -1)
            {
                LightEngine le = (LightEngine)Game.Services.GetService(typeof(LightEngine));
                le.destroyLight(glowLightIndex);
                glowLightIndex = -1;
            }

            // Each player starts 100 pixels from the screen centre: One above at rotation 0, Two
            // below at pi, Three to the left at -pi/2, Four to the right at pi/2.
            if (playerIndex == PlayerIndex.One)
            {
                position.X = game.Width / 2;
                position.Y = (game.Height / 2) - 100;
                spriteRotation = 0f;
            }

            if (playerIndex == PlayerIndex.Two)
            {
                position.X = game.Width / 2;
                position.Y = (game.Height / 2) + 100;
                spriteRotation = (float)Math.PI;
            }

            if (playerIndex == PlayerIndex.Three)
            {
                position.X = (game.Width / 2) - 100;
                position.Y = game.Height / 2;
                spriteRotation = -(float)Math.PI / 2;
            }

            if (playerIndex == PlayerIndex.Four)
            {
                position.X = (game.Width / 2) + 100;
                position.Y = game.Height / 2;
                spriteRotation = (float)Math.PI / 2;
            }

            // Every power and its timer is cleared. updatePower then finds none held and sets
            // gunType back to the basic gun, which the line below also does at once.
            isSpreaderPower = false;
            spreaderCooldown = 0;

            isLaserPower = false;
            laserCooldown = 0;

            isShieldPower = false;
            shieldCooldown = 0;

            isBombPower = false;
            bombCooldown = 0;

            isRocketPower = false;
            rocketCooldown = 0;

            pathToObjectiveCheckComplete = true;
            curPlayerPathCheck = 1;
            curBarrierPathCheck = 1;
            curForcefieldPathCheck = 0;
            playerToCheck = false;

            money = 0f;
            score = 0f;

            life = startingLife;
            healthbarDisplayDuration = 0;

            lightIndex = -1;
            glowLightIndex = -1;

            gunType = 0;

            // Two each: the 8 flares in FlareManager's pool shared by four players.
            setNumFlares(2);

            shotFired = 0;

            SetBounds();
            prevPosition = position;
        }

        /// <summary>
        /// Earnings raise both totals. Spending and refunds later change money only, so score stays
        /// the total ever earned.
        /// </summary>
        public void receiveMoney(float inputMoney)
        {
            money += inputMoney;
            score += inputMoney;
        }

        /// <summary>
        /// The order matters. A pending build is resumed before input can start a new one; the gun
        /// cooldown is counted before input, so a gun that comes back this frame can fire this
        /// frame; powers update after input, so a gunType change made here applies to the next
        /// frame's shots; and the base update runs last, seeing the final position and aim.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // While a build waits, calling its method again with continued true resumes the path
            // check; each call advances the search or the Survival cursor by a step. Survival also
            // waits while checks remain even with no search running, because its check covers
            // several players and forcefields.
            if (pathfindingInProgress || (game.gameType == (int)GameType.Survival && !pathToObjectiveCheckComplete))
            {
                if (attemptingToBuild == 0)
                {
                    spawnBarrier(true);
                }

                if (attemptingToBuild == 1)
                {
                    spawnRocketTower(true);
                }

                if (attemptingToBuild == 2)
                {
                    spawnIceTower(true);
                }

                if (attemptingToBuild == 3)
                {
                    spawnLaserTower(true);
                }

                if (attemptingToBuild == 4)
                {
                    upgradeBarrier(true);
                }
            }

            // The laser loop sound plays while the laser gun is cooling. Once the cooldown ends,
            // soundCooldown counts up over 5 frames and then the loop is stopped. The count stays
            // at 5, so Stop is called every frame until the laser fires again and resets it.
            if (gunCooldown > 0 && gunType == 3)
            {
                game.soundLoopInstance[1].Play();
                soundCooldown = 0;
            }
            else if (soundCooldown == 5)
            {
                game.soundLoopInstance[1].Stop();
            }
            else
            {
                soundCooldown++;
            }

            updateHealthbar();

            updateWalkAnimation();
            updateWalkRotation();

            // The cooldown only counts down while the gun is disabled. For example, a shot with
            // cooldown 10 takes ten calls to reach 0, and the eleventh re-enables the gun, so the
            // next shot comes 11 frames after the last.
            if (!gunEnabled)
            {
                checkEnableGun();
            }

            if (buildCooldown > 0)
            {
                buildCooldown--;
            }

            // An AI player never reads input, and a human player never runs the AI. Both paths end
            // up in MovePlayer and fireBullet.
            if (!isAI)
            {
                HandleInput(playerIndex);
            }
            else
            {
                UpdateAI();
            }

            // laserCooldown is the laser power's timer, not the gun cooldown. Once updatePower has
            // run it to zero, the beam is destroyed here on the next frame.
            if (laserIndex != -1 && laserCooldown == 0)
            {
                LaserManager lm = (LaserManager)Game.Services.GetService(typeof(LaserManager));
                lm.getLaser(laserIndex).destroyObject();
                laserIndex = -1;
            }

            if (slowdown > 0)
            {
                slowdown--;
            }

            // The light follows the aim that input or the AI set this frame.
            updatePlayerLight();
            updatePower();
            updateStuckPlayer();

            // Runs last, so the base sprite works from this frame's final position and rotation.
            base.Update(gameTime);
        }

        /// <summary>
        /// Counts a stuck spell down one per frame and clears isStuck at zero. A count below 20
        /// that never set isStuck is left as it is here, so later playerStuck calls add to it.
        /// </summary>
        protected void updateStuckPlayer()
        {
            if (isStuck && stuckCount > 0)
            {
                stuckCount--;
            }

            if (stuckCount == 0)
            {
                isStuck = false;
            }
        }

        /// <summary>
        /// Ticks every timed power once per frame. The shield ripple follows the player with its
        /// remaining time, and the shield ends at zero. Each bomb drops at the player's position
        /// when its countdown runs out, and a queued bomb restarts the countdown at 240.
        /// </summary>
        protected void updatePower()
        {
            if (isShieldPower)
            {
                shieldCooldown--;
                DistortManager dm = (DistortManager)Game.Services.GetService(typeof(DistortManager));

                if (shieldIndex != -1)
                {
                    dm.updateShader(shieldIndex, position, shieldCooldown);
                }

                if (shieldCooldown <= 0)
                {
                    isShieldPower = false;
                }
            }

            if (isBombPower)
            {
                bombCooldown--;

                if (bombCooldown <= 0)
                {
                    SoundHelper.PlaySound(game.soundEngine[26], game.soundVolume, 0.6f, 0.5f, 0f);
                    BombManager bm = (BombManager)Game.Services.GetService(typeof(BombManager));
                    bm.addBomb(Vector2.Zero, position, 0f, playerIndex);

                    if (bombsQueued > 0)
                    {
                        bombCooldown = 240;
                        bombsQueued--;
                    }
                    else
                    {
                        isBombPower = false;
                    }
                }
            }

            // Only one gun power applies at a time: the one chosen with changeWeapon while it lasts,
            // else in the order laser, spreader, rocket. A power's timer runs only while it applies.
            bool chosenHeld = (gunType == 1 && isSpreaderPower) || (gunType == 2 && isRocketPower) || (gunType == 3 && isLaserPower);
            // For example, with both laser and spreader held and gunType 1 chosen, chosenHeld is
            // true, so the laser branch is skipped and only the spreader's timer runs. When the
            // spreader runs out, chosenHeld turns false on the next frame and the laser takes over
            // with gunType 3.
            if (isLaserPower && (!chosenHeld || gunType == 3))
            {
                gunType = 3;
                laserCooldown--;
                updateLaser();
                if (laserCooldown <= 0)
                    isLaserPower = false;
            }
            else
                if (isSpreaderPower && (!chosenHeld || gunType == 1))
                {
                    gunType = 1;
                    spreaderCooldown--;

                if (spreaderCooldown <= 0)
                    isSpreaderPower = false;
                }
                else
                    if (isRocketPower)
                    {
                        gunType = 2;
                        rocketCooldown--;
                        if (rocketCooldown <= 0)
                            isRocketPower = false;
                    }
                    else
                    {
                        // Without any gun power, the player falls back to the basic single shot.
                        gunType = 0;
                    }
        }

        /// <summary>
        /// Pickups add time rather than reset it, so two spreader pickups give 2400 frames. The
        /// same holds for the rocket and laser setters below.
        /// </summary>
        public void setSpreaderPower()
        {
            isSpreaderPower = true;
            spreaderCooldown += 1200;
        }

        public void setRocketPower()
        {
            isRocketPower = true;
            rocketCooldown += 1200;
        }

        public void setLaserPower()
        {
            isLaserPower = true;
            laserCooldown += 400;
        }

        /// <summary>
        /// The first pickup creates the shield ripple at the player. A pickup during an active
        /// shield passes the new total time to the existing shader; the zero position is replaced
        /// by updatePower's call on the next frame, which moves the ripple back to the player.
        /// </summary>
        public void setShieldPower()
        {
            DistortManager dm = (DistortManager)Game.Services.GetService(typeof(DistortManager));

            if (!isShieldPower)
            {
                shieldIndex = dm.addShader(position, 0.03f, 2);
            }
            else
            {
                if (shieldIndex != -1)
                {
                    dm.updateShader(shieldIndex, Vector2.Zero, shieldCooldown + 600);
                }
            }

            isShieldPower = true;
            shieldCooldown += 600;
        }

        /// <summary>
        /// The first pickup starts a 240-frame countdown. Pickups during a countdown only add to
        /// the queue, which updatePower works through one bomb at a time.
        /// </summary>
        public void setBombPower()
        {
            if (isBombPower)
            {
                bombsQueued++;
            }
            else
            {
                bombCooldown = 240;
            }

            isBombPower = true;
        }

        /// <summary>
        /// Steps the leg frame forward or backward, wrapping within 0–29, so walking backwards
        /// plays the cycle in reverse. While moveVector is zero the frame is held at 9. Outside
        /// build mode, soundEngine[8] plays when the cycle passes frames 1 and 15, twice per cycle,
        /// panned by the player's share of the screen width (0 at the left edge, 1 at the right).
        /// </summary>
        protected void updateWalkAnimation()
        {
            if (walkForward)
            {
                activeWalkFrame++;
            }
            else
            {
                activeWalkFrame--;
            }

            if (activeWalkFrame == 30)
            {
                activeWalkFrame = 0;
            }

            if (activeWalkFrame == -1)
            {
                activeWalkFrame = 29;
            }

            if (moveVector == Vector2.Zero)
            {
                activeWalkFrame = 9;
            }

            currentWalkFrame = walkFrames[activeWalkFrame];

            if (!buildMode)
            {
                if (activeWalkFrame == 1)
                {
                    float panValue = position.X / game.Width;
                    SoundHelper.PlaySound(game.soundEngine[8], game.soundVolume, 0.1f, 0f, panValue);
                }

                if (activeWalkFrame == 15)
                {
                    float panValue = position.X / game.Width;
                    SoundHelper.PlaySound(game.soundEngine[8], game.soundVolume, 0.1f, 0f, panValue);
                }
            }
        }

        /// <summary>
        /// Shows the bar for healthbarDisplayDuration frames, 50 pixels above the player, and hides
        /// it when the count runs out. Once life is zero or below it leaves the bar untouched;
        /// destroyObject hides it instead.
        /// </summary>
        private void updateHealthbar()
        {
            if (life <= 0f)
            {
                return;
            }

            HealthbarManager healthbarManager = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));

            if (healthbarDisplayDuration == 0)
            {
                healthbarManager.getHealthbar(healthbarIndex).isVisible = false;
                return;
            }

            healthbarDisplayDuration--;

            Vector2 healthPosition = new Vector2(position.X, position.Y - 50);
            // Percent of full life. For example, 375 life out of 500 gives 75.
            float healthPercent = life / startingLife * 100f;

            healthbarManager.updateHealthbar(healthbarIndex, healthPosition, (int)healthPercent, 1.25f);
            healthbarManager.getHealthbar(healthbarIndex).isVisible = true;
        }

        /// <summary>
        /// Lowers life by damage; a negative value heals instead, capped at startingLife. For
        /// example, 480 life healed by 50 ends at 500. Positive damage is ignored entirely under a
        /// shield, but healing still works. Any change shows the bar for 120 frames. Death isn't
        /// handled here: life may go below zero, and the draw passes then stop drawing the player.
        /// </summary>
        public void damagePlayer(float damage)
        {
            if (isShieldPower && damage > 0f)
            {
                return;
            }

            life -= damage;

            if (life > startingLife)
            {
                life = startingLife;
            }

            healthbarDisplayDuration = 120;

            //slow down in challenge mode
            if (game.gameType == (int)GameType.Survival && damage > 0f)
            {
                slowdown = 10;
            }
        }

        /// <summary>
        /// Points the legs along the movement. When aim and movement differ by more than a quarter
        /// turn and less than three quarters, the walk runs backwards and the legs turn by pi. For
        /// example, aiming at 0 while moving at pi gives a difference of pi, so the cycle reverses
        /// and the legs are drawn at 2pi, the same as 0.
        /// </summary>
        protected void updateWalkRotation()
        {
            walkRotation = Helper.RotateToFaceVelocity(moveVector);
            walkForward = true;

            float rotDif = Math.Abs(spriteRotation - walkRotation);

            if (rotDif > MathHelper.PiOver2 && rotDif < MathHelper.Pi + MathHelper.PiOver2)
            {
                walkForward = false;
                walkRotation += MathHelper.Pi;
            }
        }

        /// <summary>
        /// Keeps two lights on the player: a white light of radius 450 placed 50 pixels ahead of
        /// the centre, turned by the aim and given the aim as its direction, and a gray glow of
        /// radius 100 at the centre. Each light is created on the first call after its handle
        /// becomes -1 and moved on every later call.
        /// </summary>
        protected void updatePlayerLight()
        {
            LightEngine le = (LightEngine)Game.Services.GetService(typeof(LightEngine));
            Vector2 lightPos = Helper.RotatePoints(position, spriteRotation, new Vector2(position.X, position.Y - 50));

            if (lightIndex == -1)
            {
                lightIndex = le.addNewLight(Color.White, 450f, lightPos, 1, spriteRotation);
            }
            else
            {
                le.updateLight(lightIndex, Color.White, 450f, lightPos, 1, spriteRotation);
            }

            if (glowLightIndex == -1)
            {
                glowLightIndex = le.addNewLight(Color.Gray, 100f, position);
            }
            else
            {
                le.updateLight(glowLightIndex, Color.Gray, 100f, position);
            }
        }

        /// <summary>
        /// Counts gunCooldown down by one per frame and re-enables the gun only on the frame after
        /// it reaches zero.
        /// </summary>
        private void checkEnableGun()
        {
            if (gunCooldown != 0)
            {
                gunCooldown--;
            }
            else
            {
                gunEnabled = true;
            }
        }

        /// <summary>
        /// Records the position before any movement, so collision code can undo this frame's step.
        /// A connected pad always takes priority. Without one, only player one falls back to
        /// keyboard and mouse; the other players get no input that frame.
        /// </summary>
        protected void HandleInput(PlayerIndex thePlayerIndex)
        {
            prevPosition = position;

            if (GamePad.GetState(thePlayerIndex).IsConnected)
            {
                HandleInputGamepad(thePlayerIndex);
            }
            else
            {
                if (thePlayerIndex == PlayerIndex.One)
                {
                    HandlePlayer1KeyBoard(thePlayerIndex);
                }
            }
        }

        /// <summary>
        /// Reads the pad with no dead zone and applies thresholds of its own. The stick Y values
        /// are negated because a stick pushed up reports positive Y while screen Y grows downward.
        /// The right shoulder skips the round wait in either mode, acting once per press.
        /// </summary>
        protected void HandleInputGamepad(PlayerIndex thePlayerIndex)
        {
            prevPosition = position;

            // GamePadDeadZone.None gives raw stick values, so the 0.15 thresholds below are the
            // only dead zone for moving and aiming.
            Microsoft.Xna.Framework.Input.GamePadState currentState = GamePad.GetState(thePlayerIndex, GamePadDeadZone.None);

            if (currentState.IsConnected)
            {
                float leftNormalY, leftNormalX, rightNormalY, rightNormalX;
                rightNormalX = currentState.ThumbSticks.Right.X;
                rightNormalY = currentState.ThumbSticks.Right.Y * (-1f);
                leftNormalX = currentState.ThumbSticks.Left.X;
                leftNormalY = currentState.ThumbSticks.Left.Y * (-1f);

                // Outside build mode, the left stick past 0.15 moves the player at full speed
                // whatever its tilt, because MovePlayer normalizes its input. Anything less stops
                // the player, which also sets moveVector to zero and puts the legs in the standing
                // pose.
                if (!buildMode)
                {
                    //reset map built location
                    prevCheckedTile = new MapLocation(1, 1);

                    //check for movement
                    if (currentState.ThumbSticks.Left.Length() > 0.15f)
                    {
                        MovePlayer(new Vector2(leftNormalX, leftNormalY));
                    }
                    else
                    {
                        MovePlayer(Vector2.Zero);
                    }

                    //Check for weapon magnitude (to fire)
                    float weaponMagnitude = currentState.ThumbSticks.Right.Length();

                    //Check for charged shot
                    if (currentState.Triggers.Right >= 0.8f && !buildMode)
                    {
                        chargedShot = true;
                    }
                    else
                    {
                        chargedShot = false;
                    }

                    //Go into build mode
                    if (currentState.Triggers.Left >= 0.9f && !buildMode)
                    {
                        // The left trigger enters build mode at 0.9 or more, but the build handler
                        // only leaves it below 0.25. A trigger resting between the two values
                        // therefore doesn't flicker in and out. The build handler also runs in
                        // this same frame, because the check for build mode below sees the new
                        // value.
                        buildMode = true;
                        SoundHelper.PlaySound(game.soundUI[0], game.soundVolume);

                        // The cursor starts 120 pixels beyond the turret's lead point, in the aim
                        // direction. While a build is still waiting on its path check, the cursor
                        // is left where it is, because the search is testing that tile.
                        if (!pathfindingInProgress || attemptingToBuild == -1)
                        {
                            buildPosition = Helper.RotatePoints(getCenterPoint(), spriteRotation, new Vector2(getLeadPoint().X, getLeadPoint().Y - 120f));
                        }

                        updateBuildTile();
                    }

                    // The right stick both aims and fires: past 0.15 it turns the turret to face
                    // the stick, and it fires whenever the gun is ready. Entering build mode this
                    // frame skips firing.
                    if (weaponMagnitude >= 0.15f && !buildMode)
                    {
                        if (rightNormalX != 0f || rightNormalY != 0f)
                        {
                            spriteRotation = Helper.RotateToFaceVelocity(new Vector2(currentState.ThumbSticks.Right.X, (-1f) * currentState.ThumbSticks.Right.Y));
                        }

                        //Check for Fire
                        if (gunEnabled)
                        {
                            fireBullet();
                        }
                    }

                    //Check for weapon change
                    if (currentState.IsButtonDown(Buttons.LeftShoulder) && changeWeaponAllowed)
                    {
                        changeWeapon();
                        changeWeaponAllowed = false;
                    }
                    if (currentState.IsButtonUp(Buttons.LeftShoulder) && !changeWeaponAllowed)
                    {
                        changeWeaponAllowed = true;
                    }

                    // A flare is thrown once per press of A; flareAllowed comes back only when A
                    // is released.
                    if (currentState.Buttons.A == ButtonState.Pressed && flareAllowed)
                    {
                        spawnFlare();
                        flareAllowed = false;
                    }
                    if (currentState.Buttons.A == ButtonState.Released)
                    {
                        flareAllowed = true;
                    }
                }

                if (buildMode)
                {
                    HandleInputGamepadBuildMode(thePlayerIndex);
                }

                if (currentState.Buttons.RightShoulder == ButtonState.Pressed && skipAllowed)
                {
                    RoundManager rm = (RoundManager)Game.Services.GetService(typeof(RoundManager));
                    rm.SkipWait();
                    skipAllowed = false;
                }

                if (currentState.Buttons.RightShoulder == ButtonState.Released)
                {
                    skipAllowed = true;
                }
            }
        }

        /// <summary>
        /// Moves the build cursor with the left stick or d-pad and maps the face buttons to
        /// actions. A upgrades this player's building on the tile, or else places a barrier. B
        /// sells it, or else places an ice tower. X places a rocket tower and Y a laser tower.
        /// Unlike the main handler, this reads the pad with the default dead zone.
        /// </summary>
        private void HandleInputGamepadBuildMode(PlayerIndex thePlayerIndex)
        {
            Microsoft.Xna.Framework.Input.GamePadState currentState = GamePad.GetState(thePlayerIndex);

            // While a path check is pending, nothing here runs. The cursor and tile stay on the
            // square being checked, and releasing the trigger doesn't leave build mode until the
            // check ends.
            if (pathfindingInProgress || (game.gameType == (int)GameType.Survival && !pathToObjectiveCheckComplete))
            {
                return;
            }

            //up
            if (currentState.ThumbSticks.Left.Y > .5 || currentState.DPad.Up == ButtonState.Pressed)
            {
                // The first frame of a press snaps to the current tile centre and moves 40 pixels;
                // held frames creep 3 pixels vertically or 2 horizontally. For example, from tile
                // centre y 140, a press moves to 100. Holding for 7 more frames reaches 79, which
                // snaps to the tile at 60.
                if (!buildMoveLockUp)
                {
                    buildPosition.Y = tileBasedBuildPosition.Y;
                    buildPosition.Y -= 40f;
                }
                else
                {
                    buildPosition.Y -= 3f;
                }
                buildMoveLockUp = true;
            }
            else
            {
                buildMoveLockUp = false;
            }

            //down
            if (currentState.ThumbSticks.Left.Y < -.5 || currentState.DPad.Down == ButtonState.Pressed)
            {
                if (!buildMoveLockDown)
                {
                    buildPosition.Y = tileBasedBuildPosition.Y;
                    buildPosition.Y += 40f;
                }
                else
                {
                    buildPosition.Y += 3f;
                }
                buildMoveLockDown = true;
            }
            else
            {
                buildMoveLockDown = false;
            }

            //left
            if (currentState.ThumbSticks.Left.X < -.5 || currentState.DPad.Left == ButtonState.Pressed)
            {
                if (!buildMoveLockLeft)
                {
                    buildPosition.X = tileBasedBuildPosition.X;
                    buildPosition.X -= 40f;
                }
                else
                {
                    buildPosition.X -= 2f;
                }
                buildMoveLockLeft = true;
            }
            else
            {
                buildMoveLockLeft = false;
            }

            //right
            if (currentState.ThumbSticks.Left.X > .5 || currentState.DPad.Right == ButtonState.Pressed)
            {
                if (!buildMoveLockRight)
                {
                    buildPosition.X = tileBasedBuildPosition.X;
                    buildPosition.X += 40f;
                }
                else
                {
                    buildPosition.X += 2f;
                }
                buildMoveLockRight = true;
            }
            else
            {
                buildMoveLockRight = false;
            }

            // Leaving build mode needs the trigger below 0.25, lower than the 0.9 that entered it.
            if (currentState.Triggers.Left < .25f && buildMode)
            {
                buildMode = false;
                SoundHelper.PlaySound(game.soundUI[1], game.soundVolume);
            }

            // The tile is refreshed after the cursor moves and before any button acts, so builds,
            // sales and upgrades apply to the tile shown this frame.
            updateBuildTile();

            //spawn barrier
            if (currentState.Buttons.A == ButtonState.Pressed)
            {
                // Upgrading takes priority when the tile already holds this player's building.
                // Only an empty or foreign tile falls through to placing a barrier, which
                // ableToBuild then refuses if the tile is occupied.
                if (!BuildLocked())
                {
                    if (ableToUpgrade())
                    {
                        upgradeObject();
                    }
                    else
                    {
                        spawnBarrier(false);
                    }
                }
                buildLockA = true;
            }
            else
            {
                buildLockA = false;
            }

            //spawn ice tower 
            if (currentState.Buttons.B == ButtonState.Pressed)
            {
                // Selling likewise takes priority over building an ice tower when the tile holds
                // this player's building.
                if (!BuildLocked())
                {
                    if (ableToSell())
                    {
                        sellObject();
                    }
                    else
                    {
                        spawnIceTower(false);
                    }
                }
                buildLockB = true;
            }
            else
            {
                buildLockB = false;
            }

            //spawn rocket tower 
            if (currentState.Buttons.X == ButtonState.Pressed)
            {
                if (!BuildLocked())
                {
                    spawnRocketTower(false);
                }
                buildLockX = true;
            }
            else
            {
                buildLockX = false;
            }


            //spawn laser tower
            if (currentState.Buttons.Y == ButtonState.Pressed)
            {
                if (!BuildLocked())
                {
                    spawnLaserTower(false);
                }
                buildLockY = true;
            }
            else
            {
                buildLockY = false;
            }
        }

        /// <summary>
        /// Keyboard and mouse control, for player one only. Holding either Shift key enters build
        /// mode, and releasing it leaves. Outside build mode, WASD or the arrow keys move, the
        /// mouse aims, the left button fires a normal shot, the right button a charged one, Tab
        /// cycles weapons and F throws a flare. N skips the round wait in either mode, once per
        /// press.
        /// </summary>
        private void HandlePlayer1KeyBoard(PlayerIndex thePlayerIndex)
        {
            Vector2 tempMove = Vector2.Zero;
            KeyboardState keyState = Keyboard.GetState();

            if (!buildMode)
            {
                if (keyState.IsKeyDown(Keys.LeftShift) || keyState.IsKeyDown(Keys.RightShift))
                {
                    buildMode = true;
                    SoundHelper.PlaySound(game.soundUI[0], game.soundVolume);
                    // Unlike the gamepad handler, the keyboard always moves the cursor to 120
                    // pixels ahead of the aim when build mode starts.
                    buildPosition = Helper.RotatePoints(getCenterPoint(), spriteRotation, new Vector2(getLeadPoint().X, getLeadPoint().Y - 120f));

                    updateBuildTile();
                }
            }

            if (!buildMode)
            {
                //reset map built location
                prevCheckedTile = new MapLocation(1, 1);

                // Opposite keys cancel out. A diagonal such as (1, 1) is normalized by MovePlayer
                // to about (0.71, 0.71), so it moves at the same 4 pixels per frame as a straight
                // line.
                if (keyState.IsKeyDown(Keys.Up) || keyState.IsKeyDown(Keys.W))
                {
                    tempMove.Y -= 1f;
                }
                if (keyState.IsKeyDown(Keys.Down) || keyState.IsKeyDown(Keys.S))
                {
                    tempMove.Y += 1f;
                }
                if (keyState.IsKeyDown(Keys.Left) || keyState.IsKeyDown(Keys.A))
                {
                    tempMove.X -= 1f;
                }
                if (keyState.IsKeyDown(Keys.Right) || keyState.IsKeyDown(Keys.D))
                {
                    tempMove.X += 1f;
                }

                if (keyState.IsKeyDown(Keys.Tab) && changeWeaponAllowed)
                {
                    changeWeapon();
                    changeWeaponAllowed = false;
                }
                if (keyState.IsKeyUp(Keys.Tab) && !changeWeaponAllowed)
                {
                    changeWeaponAllowed = true;
                }

                // MovePlayer is called even with no key held, so a zero vector stops the walk
                // animation.
                MovePlayer(tempMove);

                MouseState mouseState = Mouse.GetState();
                // The turret faces the mouse cursor every frame, using screen coordinates measured
                // from the player's position.
                spriteRotation = Helper.RotateToFaceVelocity(Helper.NormalizeVector(position, new Vector2(mouseState.X, mouseState.Y)));

                //Normal Fire
                if (gunEnabled && mouseState.LeftButton == ButtonState.Pressed)
                {
                    chargedShot = false;
                    fireBullet();
                }

                //Charged Fire
                if (gunEnabled && mouseState.RightButton == ButtonState.Pressed)
                {
                    chargedShot = true;
                    fireBullet();
                }

                if (keyState.IsKeyDown(Keys.F) && flareAllowed)
                {
                    spawnFlare();
                    flareAllowed = false;
                }

                if (keyState.IsKeyUp(Keys.F))
                {
                    flareAllowed = true;
                }
            }

            if (buildMode)
            {
                HandlePlayer1KeyBoardBuildMode(thePlayerIndex);
            }

            if (keyState.IsKeyDown(Keys.N) && skipAllowed)
            {
                RoundManager rm = (RoundManager)Game.Services.GetService(typeof(RoundManager));
                rm.SkipWait();
                skipAllowed = false;
            }

            if (keyState.IsKeyUp(Keys.N))
            {
                skipAllowed = true;
            }
        }

        /// <summary>
        /// Keyboard counterpart of the gamepad build handler. The movement keys move the cursor,
        /// creeping 2 pixels per held frame on both axes, and the same keys also act as the four
        /// build buttons. It returns early while a path check is pending, as the gamepad version
        /// does.
        /// </summary>
        protected void HandlePlayer1KeyBoardBuildMode(PlayerIndex thePlayerIndex)
        {
            KeyboardState keyState = Keyboard.GetState();

            if (pathfindingInProgress || (game.gameType == (int)GameType.Survival && !pathToObjectiveCheckComplete))
            {
                return;
            }

            //up
            if (keyState.IsKeyDown(Keys.Up) || keyState.IsKeyDown(Keys.W))
            {
                if (!buildMoveLockUp)
                {
                    buildPosition.Y = tileBasedBuildPosition.Y;
                    buildPosition.Y -= 40f;
                }
                else
                {
                    buildPosition.Y -= 2f;
                }
                buildMoveLockUp = true;
            }
            else
            {
                buildMoveLockUp = false;
            }

            //down
            if (keyState.IsKeyDown(Keys.Down) || keyState.IsKeyDown(Keys.S))
            {
                if (!buildMoveLockDown)
                {
                    buildPosition.Y = tileBasedBuildPosition.Y;
                    buildPosition.Y += 40f;
                }
                else
                {
                    buildPosition.Y += 2f;
                }
                buildMoveLockDown = true;
            }
            else
            {
                buildMoveLockDown = false;
            }

            //left
            if (keyState.IsKeyDown(Keys.Left) || keyState.IsKeyDown(Keys.A))
            {
                if (!buildMoveLockLeft)
                {
                    buildPosition.X = tileBasedBuildPosition.X;
                    buildPosition.X -= 40f;
                }
                else
                {
                    buildPosition.X -= 2f;
                }
                buildMoveLockLeft = true;
            }
            else
            {
                buildMoveLockLeft = false;
            }

            //right
            if (keyState.IsKeyDown(Keys.Right) || keyState.IsKeyDown(Keys.D))
            {
                if (!buildMoveLockRight)
                {
                    buildPosition.X = tileBasedBuildPosition.X;
                    buildPosition.X += 40f;
                }
                else
                {
                    buildPosition.X += 2f;
                }
                buildMoveLockRight = true;
            }
            else
            {
                buildMoveLockRight = false;
            }

            // Build mode lasts only while a Shift key is held.
            if (!(keyState.IsKeyDown(Keys.LeftShift) || keyState.IsKeyDown(Keys.RightShift)) && buildMode)
            {
                SoundHelper.PlaySound(game.soundUI[1], game.soundVolume);
                buildMode = false;
            }

            updateBuildTile();

            //spawn barrier
            if (keyState.IsKeyDown(Keys.S) || keyState.IsKeyDown(Keys.Down))
            {
                // The build keys reuse the movement keys: S or Down acts as A (upgrade, else
                // barrier), D or Right as B (sell, else ice tower), A or Left as X (rocket tower),
                // and W or Up as Y (laser tower).
                if (!BuildLocked())
                {
                    if (ableToUpgrade())
                    {
                        upgradeObject();
                    }
                    else
                    {
                        spawnBarrier(false);
                    }
                }
                buildLockA = true;
            }
            else
            {
                buildLockA = false;
            }

            //spawn ice tower 
            if (keyState.IsKeyDown(Keys.D) || keyState.IsKeyDown(Keys.Right))
            {
                if (!BuildLocked())
                {
                    if (ableToSell())
                    {
                        sellObject();
                    }
                    else
                    {
                        spawnIceTower(false);
                    }
                }
                buildLockB = true;
            }
            else
            {
                buildLockB = false;
            }

            //spawn rocket tower 
            if (keyState.IsKeyDown(Keys.A) || keyState.IsKeyDown(Keys.Left))
            {
                if (!BuildLocked())
                {
                    spawnRocketTower(false);
                }
                buildLockX = true;
            }
            else
            {
                buildLockX = false;
            }


            if (keyState.IsKeyDown(Keys.W) || keyState.IsKeyDown(Keys.Up))
            {
                if (!BuildLocked())
                {
                    spawnLaserTower(false);
                }
                buildLockY = true;
            }
            else
            {
                buildLockY = false;
            }
        }

        /// <summary>
        /// True while any build input is still held from an earlier press. Every build action is
        /// gated on this being false.
        /// </summary>
        protected bool BuildLocked()
        {
            return buildLockA || buildLockB || buildLockX || buildLockY;
        }

        /// <summary>
        /// Any non-zero input is normalized, so analog tilt doesn't change speed. The player moves
        /// exactly 4 pixels per frame, or 2 while slowed, then is clamped to screenBounds and gets
        /// a fresh collision box.
        /// </summary>
        protected void MovePlayer(Vector2 inputMove)
        {
            if (inputMove != Vector2.Zero)
                inputMove.Normalize();

            moveVector = inputMove;

            float moveSpeed = MOVEMENTSPEED;

            if (slowdown > 0)
            {
                moveSpeed = MOVEMENTSPEED / 2f;
            }

            position.X += inputMove.X * moveSpeed;
            position.Y += inputMove.Y * moveSpeed;

            KeepInBound();
            SetBounds();
        }

        /// <summary>
        /// Removes the player from play. A second call does nothing, because exists is checked
        /// first. It stops the laser loop, unlocks a path finder left mid-search, hides the health
        /// bar and destroys both lights.
        /// </summary>
        public void destroyObject()
        {
            if (!exists)
            {
                return;
            }

            game.soundLoopInstance[1].Stop();

            if (pathfindingInProgress)
            {
                pathfindingInProgress = false;
                PathFinderManager pfm;
                pfm = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));
                pfm.pathFinders[curPathFinderIndex].isLocked = false;
            }

            HealthbarManager hbm = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
            hbm.getHealthbar(healthbarIndex).isVisible = false;

            if (lightIndex != -1)
            {
                LightEngine le = (LightEngine)Game.Services.GetService(typeof(LightEngine));
                le.destroyLight(lightIndex);
                lightIndex = -1;
            }

            if (glowLightIndex != -1)
            {
                LightEngine le = (LightEngine)Game.Services.GetService(typeof(LightEngine));
                le.destroyLight(glowLightIndex);
                glowLightIndex = -1;
            }

            // Blood and the death sound only play while the action scene is active.
            if (game.activeScene == game.actionScene)
            {
                BloodParticleSystem bloodParticles = (BloodParticleSystem)Game.Services.GetService(typeof(BloodParticleSystem));
                bloodParticles.AddParticles(position);

                var panValue = position.X / game.Width;
                playPlayerDead(0.25f, 0f, panValue);
            }

            exists = false;
        }

        /// <summary>
        /// Caps each argument at 1, then plays one of two sounds. RandomBetween(15, 16.9) truncated
        /// gives index 15 or 16, as long as the helper keeps its result within that range.
        /// </summary>
        private void playPlayerDead(float volume, float pitch, float pan)
        {
            if (pan > 1f)
                pan = 1f;
            if (volume > 1f)
                volume = 1f;
            if (pitch > 1f)
                pitch = 1f;

            int soundIndex = (int)Helper.RandomBetween(15f, 16.9f);

            SoundHelper.PlaySound(game.soundEngine[soundIndex], game.soundVolume, volume, pitch, pan);
        }

        /// <summary>
        /// Drives an AI player: it wanders at random, drops a target that is gone, hidden or dead,
        /// searches for a new one only when its search cooldown allows, and turns toward the target
        /// and fires. The three counters drop by one per frame after the move step has used them.
        /// </summary>
        private void UpdateAI()
        {
            UpdateAIMove();

            if (findTargetCooldown > 0)
            {
                findTargetCooldown--;
            }

            if (moveTimeLeft > 0)
            {
                moveTimeLeft--;
            }

            if (moveCooldown > 0)
            {
                moveCooldown--;
            }

            //check if target still exists/in range
            if (curTarget != null)
            {
                if (curTarget.exists == false || curTarget.isVisible() == false || curTarget.life <= 0f)
                {
                    curTarget = null;
                }
            }

            if (curTarget == null)
            {
                findNewTarget();
            }

            if (curTarget != null)
            {
                aimForTarget();
            }
        }

        /// <summary>
        /// Walks along moveVectorAI while moveTimeLeft lasts, then stands still. When moveCooldown
        /// reaches zero, a new random direction is chosen, with 2–30 frames of walking, and the
        /// next choice comes between that many and 120 frames later. For example, 12 frames of
        /// walking with a cooldown of 50 gives 12 frames of movement and 38 standing.
        /// </summary>
        private void UpdateAIMove()
        {
            if (moveTimeLeft > 0)
            {
                prevPosition = position;
                MovePlayer(moveVectorAI);
            }
            else
            {
                moveVector = Vector2.Zero;
            }

            // The move time is picked first, so the cooldown is never shorter than the walk it
            // starts.
            if (moveCooldown == 0)
            {
                moveVectorAI = new Vector2(Helper.RandomBetween(-1f, 1f),
                    Helper.RandomBetween(-1f, 1f));
                moveVectorAI.Normalize();
                moveTimeLeft = (int)Helper.RandomBetween(2f, 30f);
                moveCooldown = (int)Helper.RandomBetween(moveTimeLeft, 120f);
            }
        }

        /// <summary>
        /// Looks for a living, visible enemy at most once per cooldown. The cooldown is reset to
        /// 10–120 frames even when no enemy is found.
        /// </summary>
        private void findNewTarget()
        {
            if (findTargetCooldown > 0)
                return;

            EnemyOneManager eom = (EnemyOneManager)
                Game.Services.GetService(typeof(EnemyOneManager));

            findTargetCooldown = (int)(Helper.RandomBetween(10f, 120f));

            // The loop doesn't stop at the first match, so the target ends up as the last
            // qualifying enemy in AllObjects order.
            foreach (EnemyOne curEnemy in eom.AllObjects)
            {
                if (curEnemy.exists && curEnemy.life > 0 && curEnemy.isVisible())
                {
                    curTarget = curEnemy;
                }
            }
        }

        /// <summary>
        /// Turns the aim toward the target by at most 0.15 radians per frame, and fires only once
        /// within 0.15. For example, from 1.0 toward 1.4 the aim goes to 1.15 and then 1.30; the
        /// gap is then 0.10, so it snaps to 1.4 and fires if the gun is ready.
        /// </summary>
        private void aimForTarget()
        {
            float rotate = Helper.RotateToFaceVelocity(Helper.NormalizeVector(position, curTarget.position));

            if (Math.Abs(rotate - spriteRotation) < defaultMaxRotation)
            {
                spriteRotation = rotate;

                if (gunEnabled)
                {
                    fireBullet();
                }
            }
            else
            {
                if (rotate < spriteRotation)
                {
                    spriteRotation -= defaultMaxRotation;
                }
                else
                {
                    spriteRotation += defaultMaxRotation;
                }
            }
        }

        /// <summary>
        /// Clamps the position into screenBounds. Width and Height act as the right and bottom
        /// edges, minus one.
        /// </summary>
        private void KeepInBound()
        {
            if (position.X < screenBounds.Left)
                position.X = screenBounds.Left;
            if (position.X > screenBounds.Width - 1)
                position.X = screenBounds.Width - 1;
            if (position.Y < screenBounds.Top)
                position.Y = screenBounds.Top;
            if (position.Y > screenBounds.Height - 1)
                position.Y = screenBounds.Height - 1;
        }

        /// <summary>
        /// Clamps the cursor to the screen, snaps it to the tile centre, and recolours the
        /// highlight. It leaves everything untouched while a build waits on its search, because
        /// that search treats this tile as blocked and must keep testing the same one.
        /// </summary>
        private void updateBuildTile()
        {
            // Both flags must be set. A search with no build waiting doesn't hold the cursor.
            if (pathfindingInProgress && attemptingToBuild != -1)
            {
                return;
            }

            if (buildPosition.X < 0)
                buildPosition.X = 0;
            if (buildPosition.Y < 0)
                buildPosition.Y = 0;

            if (buildPosition.X > game.Width - 20)
                buildPosition.X = game.Width - 20;
            if (buildPosition.Y > game.Height - 20)
                buildPosition.Y = game.Height - 20;

            // Integer division snaps to the tile, and the 20 centres the point in it. For example,
            // a cursor at x 1275 on a 1280-wide screen is clamped to 1260, and (int)(1260 / 40) ×
            // 40 + 20 gives 1260.
            tileBasedBuildPosition.X = (int)(buildPosition.X / 40) * 40 + 20;
            tileBasedBuildPosition.Y = (int)(buildPosition.Y / 40) * 40 + 20;

            if (ableToBuild())
            {
                buildTileColor = new Color(0, 0, 255, 200);
            }
            else
            {
                buildTileColor = new Color(255, 0, 0, 200);
            }

            // A tile holding this player's own building shows green even though it can't be built
            // on, since the build buttons act on that building there.
            if (ableToSell())
            {
                buildTileColor = new Color(0, 255, 0, 200);
            }
        }

        /// <summary>
        /// Decides whether the cursor tile can take a new building. The map tile must be clear, the
        /// tile centre must be at least 40 pixels inside every screen edge, and no living player
        /// may stand within 40 pixels of it on both axes. Outside Survival, the bunker rectangle is
        /// also excluded.
        /// </summary>
        private bool ableToBuild()
        {
            Map mapInGame = game.actionScene.map;

            if (!mapInGame.IsTileClear(mapInGame.GetTile(tileBasedBuildPosition)))
            {
                return false;
            }

            // A 40-pixel margin means the outermost ring of tiles, whose centres sit 20 pixels
            // from the edge, can never be built on.
            if (tileBasedBuildPosition.X < 40f || tileBasedBuildPosition.Y < 40f || tileBasedBuildPosition.X > game.Width - 40 || tileBasedBuildPosition.Y > game.Height - 40)
            {
                return false;
            }

            //don't die in your own beacon
            PlayerManager pm = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            Player playerToCheck = pm.GetPlayer(PlayerIndex.One);

            // The test is a 40-pixel square around each player, not a circle: a player 39 pixels
            // away on both axes still blocks the tile.
            if (Math.Abs(tileBasedBuildPosition.X - playerToCheck.position.X) < 40f &&
                Math.Abs(tileBasedBuildPosition.Y - playerToCheck.position.Y) < 40f &&
                playerToCheck.exists && playerToCheck.life > 0f)
            {
                return false;
            }

            playerToCheck = pm.GetPlayer(PlayerIndex.Two);

            if (Math.Abs(tileBasedBuildPosition.X - playerToCheck.position.X) < 40f &&
                Math.Abs(tileBasedBuildPosition.Y - playerToCheck.position.Y) < 40f &&
                playerToCheck.exists && playerToCheck.life > 0f)
            {
                return false;
            }

            playerToCheck = pm.GetPlayer(PlayerIndex.Three);

            if (Math.Abs(tileBasedBuildPosition.X - playerToCheck.position.X) < 40f &&
                Math.Abs(tileBasedBuildPosition.Y - playerToCheck.position.Y) < 40f &&
                playerToCheck.exists && playerToCheck.life > 0f)
            {
                return false;
            }

            playerToCheck = pm.GetPlayer(PlayerIndex.Four);

            if (Math.Abs(tileBasedBuildPosition.X - playerToCheck.position.X) < 40f &&
                Math.Abs(tileBasedBuildPosition.Y - playerToCheck.position.Y) < 40f &&
                playerToCheck.exists && playerToCheck.life > 0f)
            {
                return false;
            }

            // Rectangle.Contains includes the left and top edges and excludes the right and
            // bottom, so a tile centre at (580, 300) is inside the bunker rectangle and one at
            // (540, 300) is not.
            Rectangle bunkerSpot = new Rectangle(542, 262, 195, 195);

            if (game.gameType != (int)GameType.Survival && bunkerSpot.Contains((int)tileBasedBuildPosition.X, (int)tileBasedBuildPosition.Y))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests whether placing on the cursor tile still leaves the paths the mode needs. In
        /// Defense that is one path from (640, 360) to (640, 20). In Survival it is a path from
        /// each existing player to (640, 20), then from every open side of each forcefield. The
        /// check can pause on an unfinished search, so callers read pathfindingInProgress and
        /// pathToObjectiveCheckComplete to tell waiting from blocked; the return value only means
        /// something once neither is waiting.
        /// </summary>
        private bool checkPathsToObjective(bool continued)
        {
            Map mapInGame = game.actionScene.map;
            PlayerManager pm = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            Player playerToCheck = pm.GetPlayer(PlayerIndex.One);
            BarrierManager barriersToCheck = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));

            //not already building
            if (!continued || (game.gameType == (int)GameType.Survival && ((curPlayerPathCheck < 5 || curBarrierPathCheck < barriersToCheck.AllObjects.Count) && !pathfindingInProgress)))
            {
                // A fresh check restarts the cursor at player one. In Survival, later calls return
                // here to continue the remaining players and forcefields whenever no search is
                // running.
                if (!continued)
                {
                    pathToObjectiveCheckComplete = false;
                    curPlayerPathCheck = 1;
                    curBarrierPathCheck = 0;
                    curForcefieldPathCheck = 0;
                }

                PathFinderManager pfm = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));

                // With no reserved finder free, nothing is searched this call. In Survival the
                // caller keeps waiting, because the completion flag is still false, and tries
                // again on the next frame.
                if (pfm.GetOpenReservedPathFinder() == -1)
                {
                    return false;
                }

                bool pathExist;

                //just need to check path to exit for non-challenge mode
                if (game.gameType == (int)GameType.Defense)
                {
                    // pathExists returns false both for a blocked path and for a search left
                    // running, so the running case is told apart by pathfindingInProgress.
                    pathExist = pathExists(new Vector2(640f, 360f), new Vector2(640f, 20f));

                    if (!pathfindingInProgress)
                    {
                        if (pathExist)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    return false;
                }

                playerToCheck = pm.GetPlayer(PlayerIndex.One);
                //need to continue to find player positions
                if (curPlayerPathCheck == 1)
                {
                    // A player who doesn't exist is skipped. A search that finishes at once moves
                    // straight on to the next player in the same call; one left running keeps
                    // curPlayerPathCheck where it is, so the blocks below are skipped until the
                    // resume branch moves it on.
                    if (playerToCheck.exists)
                    {
                        bool pathExist1 = pathExists(playerToCheck.position, new Vector2(640f, 20f));

                        if (!pathfindingInProgress)
                        {
                            if (pathExist1)
                            {
                                curPlayerPathCheck++;
                            }
                            else
                            {
                                // A blocked player ends the whole check. The cursor stays on
                                // that player, because displayPathError reads
                                // curPlayerPathCheck to name them.
                                pathToObjectiveCheckComplete = true;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        curPlayerPathCheck++;
                    }
                }

                if (curPlayerPathCheck == 2)
                {
                    playerToCheck = pm.GetPlayer(PlayerIndex.Two);
                    if (playerToCheck.exists)
                    {
                        bool pathExist2 = pathExists(playerToCheck.position, new Vector2(640f, 20f));

                        if (!pathfindingInProgress)
                        {
                            if (pathExist2)
                            {
                                curPlayerPathCheck++;
                            }
                            else
                            {
                                pathToObjectiveCheckComplete = true;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        curPlayerPathCheck++;
                    }
                }

                if (curPlayerPathCheck == 3)
                {
                    playerToCheck = pm.GetPlayer(PlayerIndex.Three);
                    if (playerToCheck.exists)
                    {
                        bool pathExist3 = pathExists(playerToCheck.position, new Vector2(640f, 20f));

                        if (!pathfindingInProgress)
                        {
                            if (pathExist3)
                            {
                                curPlayerPathCheck++;
                            }
                            else
                            {
                                pathToObjectiveCheckComplete = true;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        curPlayerPathCheck++;
                    }
                }

                if (curPlayerPathCheck == 4)
                {
                    playerToCheck = pm.GetPlayer(PlayerIndex.Four);
                    if (playerToCheck.exists)
                    {
                        bool pathExist4 = pathExists(playerToCheck.position, new Vector2(640f, 20f));

                        if (!pathfindingInProgress)
                        {
                            if (pathExist4)
                            {
                                prevCheckedClear = true;
                                curPlayerPathCheck++;
                            }
                            else
                            {
                                pathToObjectiveCheckComplete = true;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        curPlayerPathCheck++;
                    }
                }

                //time to start checking forcefields
                while (curPlayerPathCheck == 5 && curBarrierPathCheck < barriersToCheck.AllObjects.Count && !pathfindingInProgress)
                {
                    // The loop keeps checking forcefield sides in one call until a search is left
                    // running, a side turns out blocked, or every barrier has been seen. Barriers
                    // that don't exist, and plain barriers not being upgraded, are stepped over.
                    Barrier curBarrier = barriersToCheck.GetObject(curBarrierPathCheck);

                    if (curBarrier.exists && (curBarrier.type == 1 || curBarrier.checkingUpgradeToForcefield))
                    {
                        bool totalPathCheckExist = true;

                        if (curForcefieldPathCheck == 0)
                        {
                            curForcefieldPathCheck++;
                        }

                        // A side is only searched from if no building sits there and it isn't the
                        // tile being built on. An occupied side advances the stage at once, so the
                        // next side is looked at in the same pass. A searched side keeps its stage
                        // until the result is handled below.
                        if (curForcefieldPathCheck == 1)
                        {
                            if (tileFreeOfBarriers(new Vector2(curBarrier.position.X - 40f, curBarrier.position.Y)) &&
                            new Vector2(curBarrier.position.X - 40f, curBarrier.position.Y) != tileBasedBuildPosition)
                            {
                                totalPathCheckExist = pathExists(new Vector2(curBarrier.position.X - 40f, curBarrier.position.Y), new Vector2(640f, 20f));
                            }
                            else
                            {
                                curForcefieldPathCheck++;
                            }
                        }

                        if (curForcefieldPathCheck == 2)
                        {
                            if (tileFreeOfBarriers(new Vector2(curBarrier.position.X + 40f, curBarrier.position.Y)) &&
                                new Vector2(curBarrier.position.X + 40f, curBarrier.position.Y) != tileBasedBuildPosition)
                            {
                                totalPathCheckExist = pathExists(new Vector2(curBarrier.position.X + 40f, curBarrier.position.Y), new Vector2(640f, 20f));
                            }
                            else
                            {
                                curForcefieldPathCheck++;
                            }
                        }

                        if (curForcefieldPathCheck == 3)
                        {
                            if (tileFreeOfBarriers(new Vector2(curBarrier.position.X, curBarrier.position.Y - 40f)) &&
                                new Vector2(curBarrier.position.X, curBarrier.position.Y - 40f) != tileBasedBuildPosition)
                            {
                                totalPathCheckExist = pathExists(new Vector2(curBarrier.position.X, curBarrier.position.Y - 40f), new Vector2(640f, 20f));
                            }
                            else
                            {
                                curForcefieldPathCheck++;
                            }
                        }

                        if (curForcefieldPathCheck == 4)
                        {
                            if (tileFreeOfBarriers(new Vector2(curBarrier.position.X, curBarrier.position.Y + 40f)) &&
                                new Vector2(curBarrier.position.X, curBarrier.position.Y + 40f) != tileBasedBuildPosition)
                            {
                                totalPathCheckExist = pathExists(new Vector2(curBarrier.position.X, curBarrier.position.Y + 40f), new Vector2(640f, 20f));
                            }
                            else
                            {
                                curForcefieldPathCheck++;
                            }
                        }

                        // Stage 5 is a pass-through after the four sides, and stage 6 moves to the
                        // next barrier. If all four sides were occupied, one pass runs from 1
                        // through 6, and the handling below then leaves the stage at 1 for the
                        // next barrier.
                        if (curForcefieldPathCheck == 5)
                        {
                            curForcefieldPathCheck++;
                        }

                        if (curForcefieldPathCheck == 6)
                        {
                            curBarrierPathCheck++;
                            curForcefieldPathCheck = 0;
                        }

                        // A searched side that reached the objective advances to the next side. A
                        // blocked one ends the whole check and moves curBarrierPathCheck past the
                        // end, so later calls don't resume it.
                        if (!pathfindingInProgress)
                        {
                            if (totalPathCheckExist)
                            {
                                prevCheckedClear = true;
                                if (curForcefieldPathCheck == 6)
                                {
                                    curForcefieldPathCheck = 0;
                                    curBarrierPathCheck++;
                                }
                                else
                                {
                                    curForcefieldPathCheck++;
                                }
                            }
                            else
                            {
                                // Only a finished search is judged here. A search left running
                                // skips this handling and is picked up later by the resume branch.
                                pathToObjectiveCheckComplete = true;
                                curBarrierPathCheck = barriersToCheck.AllObjects.Count;
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // The continue goes back to the loop condition, moving past this barrier
                        // without touching the path finder.
                        curBarrierPathCheck++;
                        curForcefieldPathCheck = 0;
                        continue;
                    }
                }
            }
            else
            {
                //continue from previous check
                if (pathfindingInProgress)
                {
                    // Resumes the running search with the build tile marked blocked, so the search
                    // sees the planned building, and clears it right after each step. The tile is
                    // only blocked while the finder is working.
                    mapInGame.setTileClear(mapInGame.GetTile(tileBasedBuildPosition), false);

                    PathFinderManager pfm = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));

                    pfm.pathFinders[curPathFinderIndex].ContinueFindPath();

                    if (pfm.pathFinders[curPathFinderIndex].isBusy)
                    {
                        mapInGame.setTileClear(mapInGame.GetTile(tileBasedBuildPosition), true);
                        return false;
                    }
                    else
                    {
                        pathfindingInProgress = false;
                        pfm.pathFinders[curPathFinderIndex].isLocked = false;

                        // A finished finder reporting Complete is treated as no path found, as in
                        // pathExists. The cursor is left on the player or forcefield that failed,
                        // so displayPathError can name it.
                        if (pfm.pathFinders[curPathFinderIndex].Complete)
                        {
                            pathToObjectiveCheckComplete = true;
                            mapInGame.setTileClear(mapInGame.GetTile(tileBasedBuildPosition), true);
                            return false;
                        }

                        mapInGame.setTileClear(mapInGame.GetTile(tileBasedBuildPosition), true);

                        // In Survival, a passed player moves the cursor on and returns false, so
                        // the caller keeps waiting and the next call starts the next player's
                        // check.
                        if (game.gameType == (int)GameType.Survival && curPlayerPathCheck < 5)
                        {
                            curPlayerPathCheck++;
                            prevCheckedClear = false;
                            return false;
                        }
                        else
                            if (game.gameType == (int)GameType.Survival && curBarrierPathCheck < barriersToCheck.AllObjects.Count)
                            {
                                if (curForcefieldPathCheck == 6)
                                {
                                    curBarrierPathCheck++;
                                    curForcefieldPathCheck = 0;
                                }
                                else
                                {
                                    curForcefieldPathCheck++;
                                }

                                prevCheckedClear = false;
                                return false;
                            }

                        pathToObjectiveCheckComplete = true;
                        return true;
                    }
                }
                else
                {
                    // Reached when no search is running and nothing was left to start. In Survival
                    // this is where a check whose last tests passed at once is marked complete, so
                    // such a build goes through on the call after the one that ran the tests.
                    if (game.gameType == (int)GameType.Survival && curPlayerPathCheck >= 5 && curBarrierPathCheck >= barriersToCheck.AllObjects.Count)
                    {
                        pathToObjectiveCheckComplete = true;
                    }

                    return true;
                }
            }
            // The starting branch ends here whether its tests passed at once or a search was left
            // running. Callers look at the two flags before trusting this true.
            return true;
        }

        /// <summary>
        /// True unless an existing forcefield (barrier type 1) sits exactly at that point.
        /// Positions must match exactly, which holds for buildings placed at tile centres.
        /// </summary>
        private bool tileFreeOfForcefields(Vector2 checkPosition)
        {
            BarrierManager bm = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));
            foreach (Barrier curBarrier in bm.AllObjects)
            {
                if (curBarrier.exists && curBarrier.position == checkPosition && curBarrier.type == 1)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True unless some existing barrier or tower sits exactly at that point. All four kinds
        /// are checked, one manager after another.
        /// </summary>
        private bool tileFreeOfBarriers(Vector2 checkPosition)
        {
            BarrierManager bm = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));

            foreach (Barrier curBarrier in bm.AllObjects)
            {
                if (curBarrier.exists && curBarrier.position == checkPosition)
                {
                    return false;
                }
            }

            RocketTowerManager rtm;
            rtm = (RocketTowerManager)Game.Services.GetService(typeof(RocketTowerManager));

            foreach (RocketTower curTower in rtm.AllObjects)
            {
                if (curTower.exists && curTower.position == checkPosition)
                {
                    return false;
                }
            }

            IceTowerManager itm;
            itm = (IceTowerManager)Game.Services.GetService(typeof(IceTowerManager));

            foreach (IceTower curTower in itm.AllObjects)
            {
                if (curTower.exists && curTower.position == checkPosition)
                {
                    return false;
                }
            }

            LaserTowerManager ltm;
            ltm = (LaserTowerManager)Game.Services.GetService(typeof(LaserTowerManager));

            foreach (LaserTower curTower in ltm.AllObjects)
            {
                if (curTower.exists && curTower.position == checkPosition)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts a search from one point to another on a reserved path finder, with the build tile
        /// marked blocked while it runs. It returns true only when the search finishes within its
        /// node budget and finds a path. It returns false both when the path is blocked and when
        /// the search needs more frames; the second case also sets pathfindingInProgress and locks
        /// the finder. Callers first make sure a reserved finder is free.
        /// </summary>
        private bool pathExists(Vector2 startLocation, Vector2 endLocation)
        {
            PathFinderManager pfm;
            pfm = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));

            curPathFinderIndex = pfm.GetOpenReservedPathFinder();

            Map mapInGame = game.actionScene.map;

            // Blocking the tile for the search makes it test the map as it would be with the new
            // building in place. Both exits below clear the tile again.
            mapInGame.setTileClear(mapInGame.GetTile(tileBasedBuildPosition), false);

            MapLocation start = mapInGame.GetTile(startLocation);
            MapLocation end = mapInGame.GetTile(endLocation);

            // The node budget per call is 50, or 150 in Survival. A search that needs more is
            // finished by ContinueFindPath in later frames.
            int maxNodes = 50;

            if (game.gameType == (int)GameType.Survival)
            {
                maxNodes = 150;
            }

            pfm.pathFinders[curPathFinderIndex].FindPath(maxNodes, start, end, true);

            // A busy finder is locked to this player, so no one else reserves it until the resume
            // branch, Reset or destroyObject unlocks it.
            if (pfm.pathFinders[curPathFinderIndex].isBusy)
            {
                pfm.pathFinders[curPathFinderIndex].isLocked = true;
                pathfindingInProgress = true;

                mapInGame.setTileClear(mapInGame.GetTile(tileBasedBuildPosition), true);

                return false;
            }

            else

            {
                // A finished finder reporting Complete is treated as no path, the same as in the
                // resume branch.
                pfm.pathFinders[curPathFinderIndex].GetNextWaypoint();

                mapInGame.setTileClear(mapInGame.GetTile(tileBasedBuildPosition), true);

                if (pfm.pathFinders[curPathFinderIndex].Complete)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// These four wrappers all go through handleExistingBuilding. Only sellObject and
        /// upgradeObject act; the two queries just read the flags. Every call, even a query,
        /// rewrites the tooltip labels and resets the draw range of a tower under the cursor.
        /// ableToSell and ableToUpgrade always give the same answer, since both flags are set
        /// together.
        /// </summary>
        private void sellObject()
        {
            bool ableToSell1 = false;
            bool ableToUpgrade1 = false;

            handleExistingBuilding(true, false, ref ableToSell1, ref ableToUpgrade1);
        }

        private void upgradeObject()
        {
            bool ableToSell1 = false;
            bool ableToUpgrade1 = false;

            handleExistingBuilding(false, true, ref ableToSell1, ref ableToUpgrade1);
        }

        private bool ableToSell()
        {
            bool ableToSell1 = false;
            bool ableToUpgrade1 = false;

            handleExistingBuilding(false, false, ref ableToSell1, ref ableToUpgrade1);

            return ableToSell1;
        }

        private bool ableToUpgrade()
        {
            bool ableToSell1 = false;
            bool ableToUpgrade1 = false;

            handleExistingBuilding(false, false, ref ableToSell1, ref ableToUpgrade1);

            return ableToUpgrade1;
        }

        /// <summary>
        /// Finds a living building on the cursor tile, checking barriers, then ice, rocket and
        /// laser towers, and comparing map tiles rather than exact positions. A building owned by
        /// another player makes both flags false. For this player's building it can upgrade or sell
        /// it, and it always fills the tooltip labels and sets both flags. With no building on the
        /// tile, both flags end false.
        /// </summary>
        private void handleExistingBuilding(bool sellNow, bool upgradeNow, ref bool ableToSell, ref bool ableToUpgrade)
        {
            Map mapInGame = game.actionScene.map;

            //see if it's an existing spot
            MapLocation curTile = mapInGame.GetTile(tileBasedBuildPosition);
            MapLocation checkTile;

            RocketTowerManager rtm;
            rtm = (RocketTowerManager)Game.Services.GetService(typeof(RocketTowerManager));

            IceTowerManager itm;
            itm = (IceTowerManager)Game.Services.GetService(typeof(IceTowerManager));

            LaserTowerManager ltm;
            ltm = (LaserTowerManager)Game.Services.GetService(typeof(LaserTowerManager));

            BarrierManager barrierManager;
            barrierManager = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));

            foreach (Barrier curBarrier in barrierManager.AllObjects)
            {
                checkTile = mapInGame.GetTile(curBarrier.position);
                // A reserved barrier is skipped as if absent, so the search goes on to the towers.
                if (curBarrier.exists && !curBarrier.isReserved && curTile.X == checkTile.X && curTile.Y == checkTile.Y)
                {
                    if (curBarrier.playerOwner != playerIndex)
                    {
                        ableToSell = false;
                        ableToUpgrade = false;
                        return;
                    }

                    // Barrier upgrades go through upgradeBarrier, which runs a path check first
                    // and charges only if barrier.upgrade() succeeds. Lacking money shows an error
                    // and returns before the flags are set, so they stay as the caller passed
                    // them.
                    if (upgradeNow)
                    {
                        if (money < BARRIERUPGRADECOST)
                        {
                            displayMoneyError();
                            return;
                        }
                        barrierToUpgrade = curBarrier;
                        upgradeBarrier(false);
                    }

                    // A barrier's refund is 200, plus 4000 if it is already a forcefield, for 4200
                    // in total. This matches BARRIERCOST1_STRING.
                    if (sellNow)
                    {
                        SoundHelper.PlaySound(game.soundUI[5], game.soundVolume);
                        money += BARRIERCOST;
                        if (curBarrier.type == 1)
                            money += BARRIERUPGRADECOST;
                        curBarrier.destroyObject();
                    }

                    sell_string = BARRIERCOST_STRING;
                    if (curBarrier.type == 1)
                        sell_string = BARRIERCOST1_STRING;

                    upgrade_string = BARRIERUPGRADECOST_STRING;

                    ableToSell = true;
                    ableToUpgrade = true;
                    return;
                }
            }

            foreach (IceTower curTower in itm.AllObjects)
            {
                checkTile = mapInGame.GetTile(curTower.position);

                if (curTower.exists && curTile.X == checkTile.X && curTile.Y == checkTile.Y)
                {
                    // The tower's range display is reset even when the tower is reserved and
                    // nothing else happens to it.
                    curTower.resetDrawRange();

                    if (!curTower.isReserved)
                    {
                        if (curTower.playerOwner != playerIndex)
                        {
                            ableToSell = false;
                            ableToUpgrade = false;
                            return;
                        }

                        if (upgradeNow)
                        {
                            if (money < ICEUPGRADECOST)
                            {
                                displayMoneyError();
                                return;
                            }

                            // Money is taken only when upgrade() reports success, so a failed
                            // upgrade costs nothing.
                            bool upgradeResult = curTower.upgrade();

                            if (upgradeResult)
                            {
                                SoundHelper.PlaySound(game.soundUI[5], game.soundVolume);
                                money -= ICEUPGRADECOST;
                            }
                        }

                        if (sellNow)
                        {
                            SoundHelper.PlaySound(game.soundUI[5], game.soundVolume);
                            // The refund is the build cost plus one upgrade cost per level. For
                            // example, a level 2 ice tower returns 2000 + 2 × 1500 = 5000.
                            money += ICECOST;
                            if (curTower.level > 0)
                                money += (ICEUPGRADECOST * curTower.level);
                            curTower.destroyObject();
                        }

                        sell_string = ICECOST_STRING;
                        if (curTower.level == 1)
                            sell_string = ICECOST1_STRING;
                        if (curTower.level == 2)
                            sell_string = ICECOST2_STRING;
                        if (curTower.level == 3)
                            sell_string = ICECOST3_STRING;

                        upgrade_string = ICEUPGRADECOST_STRING;

                        ableToSell = true;
                        ableToUpgrade = true;
                        return;
                    }
                }
            }

            foreach (RocketTower curTower in rtm.AllObjects)
            {
                checkTile = mapInGame.GetTile(curTower.position);

                if (curTower.exists && curTile.X == checkTile.X && curTile.Y == checkTile.Y)
                {
                    curTower.resetDrawRange();

                    if (!curTower.isReserved)
                    {
                        if (curTower.playerOwner != playerIndex)
                        {
                            ableToSell = false;
                            ableToUpgrade = false;
                            return;
                        }

                        if (upgradeNow)
                        {
                            if (money < ROCKETUPGRADECOST)
                            {
                                displayMoneyError();
                                return;
                            }

                            bool upgradeResult = curTower.upgrade();

                            if (upgradeResult)
                            {
                                money -= ROCKETUPGRADECOST;
                                SoundHelper.PlaySound(game.soundUI[5], game.soundVolume);
                            }
                        }

                        if (sellNow)
                        {
                            SoundHelper.PlaySound(game.soundUI[5], game.soundVolume);
                            money += ROCKETCOST;
                            if (curTower.level > 0)
                                money += (ROCKETUPGRADECOST * curTower.level);
                            curTower.destroyObject();
                        }

                        sell_string = ROCKETCOST_STRING;
                        if (curTower.level == 1)
                            sell_string = ROCKETCOST1_STRING;
                        if (curTower.level == 2)
                            sell_string = ROCKETCOST2_STRING;
                        if (curTower.level == 3)
                            sell_string = ROCKETCOST3_STRING;

                        upgrade_string = ROCKETUPGRADECOST_STRING;

                        ableToSell = true;
                        ableToUpgrade = true;
                        return;
                    }
                }
            }

            foreach (LaserTower curTower in ltm.AllObjects)
            {
                checkTile = mapInGame.GetTile(curTower.position);

                if (curTower.exists && curTile.X == checkTile.X && curTile.Y == checkTile.Y)
                {
                    curTower.resetDrawRange();

                    if (!curTower.isReserved)
                    {
                        if (curTower.playerOwner != playerIndex)
                        {
                            ableToSell = false;
                            ableToUpgrade = false;
                            return;
                        }

                        if (upgradeNow)
                        {
                            if (money < LASERUPGRADECOST)
                            {
                                displayMoneyError();
                                return;
                            }
                            bool upgradeResult = curTower.upgrade();
                            if (upgradeResult)
                            {
                                SoundHelper.PlaySound(game.soundUI[5], game.soundVolume);
                                money -= LASERUPGRADECOST;
                            }
                        }

                        if (sellNow)
                        {
                            SoundHelper.PlaySound(game.soundUI[5], game.soundVolume);
                            money += LASERCOST;
                            if (curTower.level > 0)
                                money += (LASERUPGRADECOST * curTower.level);
                            curTower.destroyObject();
                        }

                        sell_string = LASERCOST_STRING;
                        if (curTower.level == 1)
                            sell_string = LASERCOST1_STRING;
                        if (curTower.level == 2)
                            sell_string = LASERCOST2_STRING;
                        if (curTower.level == 3)
                            sell_string = LASERCOST3_STRING;

                        upgrade_string = LASERUPGRADECOST_STRING;

                        ableToSell = true;
                        ableToUpgrade = true;
                        return;
                    }
                }
            }

            // Nothing owned was found on this tile, so neither selling nor upgrading applies.
            ableToSell = false;
            ableToUpgrade = false;
        }

        public void revertPosition()
        {
            revertPosition(false);
        }

        /// <summary>
        /// Moves the player back to prevPosition and stops the walk, saving the undone state for
        /// undoRevert. While stuck, it does nothing unless forced, so a player caught by repeated
        /// reverts can get free after 20 stuck frames.
        /// </summary>
        public void revertPosition(bool forceRevert)
        {
            if (isStuck && !forceRevert)
            {
                return;
            }

            preRevertPosition = position;
            preRevertMoveVector = moveVector;

            position = prevPosition;

            SetBounds();

            moveVector = new Vector2(0f, 0f);
        }

        /// <summary>
        /// Reverts only the X step and zeroes only the X part of the movement, so the player can
        /// slide along an obstacle in Y. The legs are turned to the remaining direction at once.
        /// </summary>
        public void revertXPosition(bool forceRevert)
        {
            if (isStuck && !forceRevert)
            {
                return;
            }

            preRevertPosition = position;
            preRevertMoveVector = moveVector;

            position = new Vector2(prevPosition.X, position.Y);

            SetBounds();

            moveVector = new Vector2(0f, moveVector.Y);
            walkRotation = Helper.RotateToFaceVelocity(moveVector);
        }

        /// <summary>
        /// Same as revertXPosition, with the axes swapped.
        /// </summary>
        public void revertYPosition(bool forceRevert)
        {
            if (isStuck && !forceRevert)
            {
                return;
            }

            preRevertPosition = position;
            preRevertMoveVector = moveVector;

            position = new Vector2(position.X, prevPosition.Y);

            SetBounds();

            moveVector = new Vector2(moveVector.X, 0f);
            walkRotation = Helper.RotateToFaceVelocity(moveVector);
        }

        /// <summary>
        /// Restores the position and move vector saved by the most recent revert, then refreshes
        /// the collision box.
        /// </summary>
        public void undoRevert()
        {
            position = preRevertPosition;
            moveVector = preRevertMoveVector;
            SetBounds();
        }

        /// <summary>
        /// Called by collision code each time the player is caught. Only calls made while not
        /// already stuck add to stuckCount, which is capped at 20; reaching 20 starts a stuck spell
        /// that updateStuckPlayer ends 20 frames later.
        /// </summary>
        public void playerStuck()
        {
            if (!isStuck)
            {
                stuckCount++;
            }

            if (stuckCount > 20)
            {
                stuckCount = 20;
            }

            if (stuckCount == 20)
            {
                isStuck = true;
            }
        }

        /// <summary>
        /// Cycles through held gun powers in the order 1, 2, 3, 1. It keeps gunType if no other
        /// power is held, and leaves it untouched if none is held at all. updatePower then keeps
        /// the chosen gun while its power lasts.
        /// </summary>
        private void changeWeapon()
        {
            for (int i = 1; i <= 3; i++)
            {
                // For example, from gunType 3 the candidates are (3 + 0) % 3 + 1 = 1, then 2, then
                // 3. From the basic gun 0, the first candidate is 1.
                int next = (gunType + i - 1) % 3 + 1;
                if ((next == 1 && isSpreaderPower) || (next == 2 && isRocketPower) || (next == 3 && isLaserPower))
                {
                    gunType = next;
                    return;
                }
            }
        }

        /// <summary>
        /// All four tower and barrier spawners follow the same steps. They give way to a different
        /// pending build, run the cheap checks before any search starts, start or resume the path
        /// check, and record their build type while it waits. A failed path shows an error.
        /// Otherwise they check cooldown, space and money again, since those can change while
        /// waiting, then place the building and charge only if the manager accepts it.
        /// </summary>
        private void spawnIceTower(bool continued)
        {
            // Only one build may wait on a search at a time. Any other build's request is ignored
            // until that search finishes.
            if (pathfindingInProgress && attemptingToBuild != 2)
            {
                return;
            }

            // Cleared first, so any exit other than the waiting one below leaves Update nothing to
            // retry.
            attemptingToBuild = -1;

            // The cheap checks run only before a search starts. During a resumed search they are
            // skipped, and run again once it ends.
            if (!pathfindingInProgress)
            {
                if (buildCooldown > 0)
                {
                    return;
                }

                if (!ableToBuild())
                {
                    displayUnableToBuild();
                    return;
                }

                if (money < ICECOST)
                {
                    displayMoneyError();
                    return;
                }
            }

            bool pathCheckResult = checkPathsToObjective(continued);

            // Still waiting. Recording the type makes Update call this method again next frame
            // with continued true.
            if (pathfindingInProgress || (game.gameType == (int)GameType.Survival && !pathToObjectiveCheckComplete))
            {
                //start wait until path check complete
                attemptingToBuild = 2;
                return;
            }

            // A failed path shows the reason and cancels the build. buildCooldown then blocks
            // another attempt for 20 frames.
            if (!pathCheckResult)
            {
                displayPathError();
                attemptingToBuild = -1;
                return;
            }

            // Checked again because cooldown, space and money can change during the frames spent
            // waiting.
            if (buildCooldown > 0)
            {
                return;
            }

            if (!ableToBuild())
            {
                displayUnableToBuild();
                return;
            }

            if (money < ICECOST)
            {
                displayMoneyError();
                return;
            }

            SoundHelper.PlaySound(game.soundUI[4], game.soundVolume, 0.75f, 0f, 0f);
            prevCheckedTile = new MapLocation(1, 1);
            buildCooldown = 20;

            IceTowerManager itm = (IceTowerManager)Game.Services.GetService(typeof(IceTowerManager));

            // The manager may refuse the tower. Money is only taken when it accepts, and
            // buildCooldown is set either way.
            bool addTowerResult = itm.addTower(tileBasedBuildPosition, 0f, playerIndex, false, true);
            if (addTowerResult)
            {
                money -= ICECOST;
            }
        }

        /// <summary>
        /// Same steps as spawnIceTower, for a rocket tower at ROCKETCOST, with build type 1.
        /// </summary>
        private void spawnRocketTower(bool continued)
        {
            if (pathfindingInProgress && attemptingToBuild != 1)
            {
                return;
            }

            attemptingToBuild = -1;

            if (!pathfindingInProgress)
            {
                if (buildCooldown > 0)
                {
                    return;
                }

                if (!ableToBuild())
                {
                    displayUnableToBuild();
                    return;
                }

                if (money < ROCKETCOST)
                {
                    displayMoneyError();
                    return;
                }
            }

            bool pathCheckResult = checkPathsToObjective(continued);

            if (pathfindingInProgress || (game.gameType == (int)GameType.Survival && !pathToObjectiveCheckComplete))
            {
                //start wait until path check complete
                attemptingToBuild = 1;
                return;
            }

            if (!pathCheckResult)
            {
                displayPathError();
                attemptingToBuild = -1;
                return;
            }

            if (buildCooldown > 0)
            {
                return;
            }

            if (!ableToBuild())
            {
                displayUnableToBuild();
                return;
            }

            if (money < ROCKETCOST)
            {
                displayMoneyError();
                return;
            }

            SoundHelper.PlaySound(game.soundUI[4], game.soundVolume, 0.75f, 0f, 0f);
            prevCheckedTile = new MapLocation(1, 1);
            buildCooldown = 20;

            RocketTowerManager rtm = (RocketTowerManager)Game.Services.GetService(typeof(RocketTowerManager));

            bool addTowerResult = rtm.addTower(tileBasedBuildPosition, 0f, playerIndex, false, true);
            if (addTowerResult)
            {
                money -= ROCKETCOST;
            }
        }

        /// <summary>
        /// Same steps as spawnIceTower, for a laser tower at LASERCOST, with build type 3. It is
        /// unavailable, with no message, before round 10, matching the tooltip, which only shows
        /// the laser price from round 10.
        /// </summary>
        private void spawnLaserTower(bool continued)
        {
            RoundManager rm = (RoundManager)Game.Services.GetService(typeof(RoundManager));

            if (rm.roundNum < 10)
            {
                return;
            }

            if (pathfindingInProgress && attemptingToBuild != 3)
            {
                return;
            }

            attemptingToBuild = -1;

            if (!pathfindingInProgress)
            {
                if (buildCooldown > 0)
                {
                    return;
                }

                if (!ableToBuild())
                {
                    displayUnableToBuild();
                    return;
                }

                if (money < LASERCOST)
                {
                    displayMoneyError();
                    return;
                }
            }

            bool pathCheckResult = checkPathsToObjective(continued);

            if (pathfindingInProgress || (game.gameType == (int)GameType.Survival && !pathToObjectiveCheckComplete))
            {
                //start wait until path check complete
                attemptingToBuild = 3;
                return;
            }

            if (!pathCheckResult)
            {
                displayPathError();
                attemptingToBuild = -1;
                return;
            }

            if (buildCooldown > 0)
            {
                return;
            }

            if (!ableToBuild())
            {
                displayUnableToBuild();
                return;
            }

            if (money < LASERCOST)
            {
                displayMoneyError();
                return;
            }

            SoundHelper.PlaySound(game.soundUI[4], game.soundVolume, 0.75f, 0f, 0f);
            prevCheckedTile = new MapLocation(1, 1);
            buildCooldown = 20;

            LaserTowerManager ltm = (LaserTowerManager)Game.Services.GetService(typeof(LaserTowerManager));

            bool addTowerResult = ltm.addTower(tileBasedBuildPosition, 0f, playerIndex, false, true);
            if (addTowerResult)
            {
                money -= LASERCOST;
            }
        }

        /// <summary>
        /// Same steps as spawnIceTower, for a barrier at BARRIERCOST, with build type 0. The
        /// barrier is placed as type 0.
        /// </summary>
        private void spawnBarrier(bool continued)
        {
            if (pathfindingInProgress && attemptingToBuild != 0)
            {
                return;
            }

            attemptingToBuild = -1;

            if (!pathfindingInProgress)
            {
                if (buildCooldown > 0)
                {
                    return;
                }

                if (!ableToBuild())
                {
                    displayUnableToBuild();
                    return;
                }

                if (money < BARRIERCOST)
                {
                    displayMoneyError();
                    return;
                }
            }

            bool pathCheckResult = checkPathsToObjective(continued);

            if (pathfindingInProgress || (game.gameType == (int)GameType.Survival && !pathToObjectiveCheckComplete))
            {
                //start wait until path check complete
                attemptingToBuild = 0;
                return;
            }

            if (!pathCheckResult && !pathfindingInProgress)
            {
                displayPathError();
                attemptingToBuild = -1;
                return;
            }

            if (buildCooldown > 0)
            {
                return;
            }

            if (!ableToBuild())
            {
                displayUnableToBuild();
                return;
            }

            if (money < BARRIERCOST)
            {
                displayMoneyError();
                return;
            }

            SoundHelper.PlaySound(game.soundUI[4], game.soundVolume, 0.75f, 0f, 0f);
            prevCheckedTile = new MapLocation(1, 1);
            buildCooldown = 20;

            BarrierManager bm = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));

            bool addBarrierResult = bm.addBarrier(tileBasedBuildPosition, 0f, playerIndex, false, 0, true);
            if (addBarrierResult)
            {
                money -= BARRIERCOST;
            }
        }

        /// <summary>
        /// Turns this player's barrier under the cursor into a forcefield, using the same waiting
        /// steps as the spawners with build type 4. It has no space check, since the barrier
        /// already occupies the tile.
        /// </summary>
        private void upgradeBarrier(bool continued)
        {
            if (pathfindingInProgress && attemptingToBuild != 4)
            {
                return;
            }

            BarrierManager bm = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));

            if (game.gameType == (int)GameType.Survival && bm.NumExistingForcefields() > 4)
            {
                displayMaxForcefieldError();
            }

            // Adjacency is tested on the four tiles 40 pixels away along each axis, by exact
            // position.
            if (game.gameType == (int)GameType.Survival)
            {
                if (!tileFreeOfForcefields(new Vector2(tileBasedBuildPosition.X + 40f, tileBasedBuildPosition.Y)) ||
                    !tileFreeOfForcefields(new Vector2(tileBasedBuildPosition.X - 40f, tileBasedBuildPosition.Y)) ||
                    !tileFreeOfForcefields(new Vector2(tileBasedBuildPosition.X, tileBasedBuildPosition.Y + 40f)) ||
                    !tileFreeOfForcefields(new Vector2(tileBasedBuildPosition.X, tileBasedBuildPosition.Y - 40f)))
                {
                    displayAdjacentForcefieldError();
                }
            }

            attemptingToBuild = -1;

            // As in the spawners, the money check runs only before a search starts and again after
            // it ends.
            if (!pathfindingInProgress)
            {
                if (buildCooldown > 0)
                {
                    return;
                }

                if (money < BARRIERUPGRADECOST)
                {
                    displayMoneyError();
                    return;
                }
            }

            // This flag makes the path check treat this barrier as a forcefield before it is one.
            // Its open sides must then reach the objective too. It is cleared once the check stops
            // waiting; a refusal above leaves it unset.
            barrierToUpgrade.checkingUpgradeToForcefield = true;

            bool pathCheckResult = checkPathsToObjective(continued);

            if (pathfindingInProgress || (game.gameType == (int)GameType.Survival && !pathToObjectiveCheckComplete))
            {
                //start wait until path check complete
                attemptingToBuild = 4;
                return;
            }

            // The check is no longer waiting, so the barrier stops counting as a forcefield in
            // later checks.
            barrierToUpgrade.checkingUpgradeToForcefield = false;

            if (!pathCheckResult && !pathfindingInProgress)
            {
                // Setting type 4 just before displayPathError makes it choose the upgrade wording.
                // It is cleared again right after.
                attemptingToBuild = 4;
                displayPathError();
                attemptingToBuild = -1;
                return;
            }

            if (buildCooldown > 0)
            {
                return;
            }

            if (money < BARRIERUPGRADECOST)
            {
                displayMoneyError();
                return;
            }

            // Money is taken only if the barrier's upgrade succeeds.
            bool upgradeResult = barrierToUpgrade.upgrade();

            if (upgradeResult)
            {
                SoundHelper.PlaySound(game.soundUI[5], game.soundVolume);
                money -= BARRIERUPGRADECOST;
            }
        }

        /// <summary>
        /// Each error display plays the same error sound, shows a message through ErrorText with a
        /// duration argument of 200, and sets buildCooldown to 20, so no build is tried again for
        /// 20 frames.
        /// </summary>
        private void displayAdjacentForcefieldError()
        {
            buildCooldown = 20;
            SoundHelper.PlaySound(game.soundUI[11], game.soundVolume, 0.75f, 0f, 0f);

            ErrorText et = (ErrorText)Game.Services.GetService(typeof(ErrorText));
            et.updateText(new string[] { "Can't build adjacent forcefields in survival mode!" }, 200);
        }

        private void displayMaxForcefieldError()
        {
            buildCooldown = 20;
            SoundHelper.PlaySound(game.soundUI[11], game.soundVolume, 0.75f, 0f, 0f);

            ErrorText et = (ErrorText)Game.Services.GetService(typeof(ErrorText));
            et.updateText(new string[] { "Can't Upgrade, max number of forcefields reached!" }, 200);
        }

        /// <summary>
        /// The message depends on where the check stopped. In Defense it names the bunker. In
        /// Survival, a cursor still on players 1–4 names that player, and one past the players
        /// names a forcefield, with separate wording when the check was for a barrier upgrade.
        /// </summary>
        private void displayPathError()
        {
            buildCooldown = 20;
            SoundHelper.PlaySound(game.soundUI[11], game.soundVolume, 0.75f, 0f, 0f);

            ErrorText et = (ErrorText)Game.Services.GetService(typeof(ErrorText));
            string[] TextToDraw = new string[1];

            if (game.gameType == (int)GameType.Defense)
            {
                TextToDraw[0] = "Can't block path to bunker!";
            }

            if (game.gameType == (int)GameType.Survival && curPlayerPathCheck < 5)
            {
                TextToDraw[0] = "Can't block path to player " + curPlayerPathCheck + "!";
            }

            if (game.gameType == (int)GameType.Survival && curPlayerPathCheck >= 5 && attemptingToBuild != 4)
            {
                TextToDraw[0] = "Can't block path to forcefield!";
            }

            if (game.gameType == (int)GameType.Survival && curPlayerPathCheck >= 5 && attemptingToBuild == 4)
            {
                TextToDraw[0] = "Cannot upgrade, path to new forcefield would be blocked!";
            }

            et.updateText(TextToDraw, 200);
        }

        private void displayMoneyError()
        {
            buildCooldown = 20;
            SoundHelper.PlaySound(game.soundUI[11], game.soundVolume, 0.75f, 0f, 0f);

            ErrorText et = (ErrorText)Game.Services.GetService(typeof(ErrorText));
            et.updateText(new string[] { "Not enough money to build!" }, 200);
        }

        /// <summary>
        /// Silent when the tile holds this player's own building, since the same buttons sell or
        /// upgrade it there. The 20-frame cooldown still applies.
        /// </summary>
        private void displayUnableToBuild()
        {
            buildCooldown = 20;

            if (ableToSell())
            {
                return;
            }

            SoundHelper.PlaySound(game.soundUI[11], game.soundVolume, 0.75f, 0f, 0f);

            ErrorText et = (ErrorText)Game.Services.GetService(typeof(ErrorText));
            et.updateText(new string[] { "Space not open to build" }, 200);
        }

        /// <summary>
        /// Throws a flare from 115 pixels beyond the turret's lead point, in the aim direction. It
        /// needs a flare left for this player, nightfall enabled, and a flare free in the shared
        /// pool.
        /// </summary>
        private void spawnFlare()
        {
            if (curFlaresAvailable == 0)
            {
                return;
            }

            if (!game.nightfallEnabled)
            {
                return;
            }

            FlareManager fm = (FlareManager)Game.Services.GetService(typeof(FlareManager));
            // A flare spent with the pool full would never be lit, so it would never come back.
            if (fm.flaresLeft() == 0)
            {
                return;
            }
            Vector2 spawnPoint = Helper.RotatePoints(getCenterPoint(), spriteRotation, new Vector2(getLeadPoint().X, getLeadPoint().Y - 115f));

            fm.addFlare(spawnPoint, spriteRotation, playerIndex);
            curFlaresAvailable--;
        }

        /// <summary>
        /// Sets both the cap and the current count, so the player starts with a full set.
        /// </summary>
        public void setNumFlares(int numFlares)
        {
            maxFlaresAvailable = numFlares;
            curFlaresAvailable = maxFlaresAvailable;
        }

        /// <summary>
        /// Returns one flare to the player, never going above the cap set by setNumFlares.
        /// </summary>
        public void newFlareAvailable()
        {
            curFlaresAvailable++;

            if (curFlaresAvailable > maxFlaresAvailable)
                curFlaresAvailable = maxFlaresAvailable;
        }

        /// <summary>
        /// Fires whichever gun gunType selects. The basic and spreader guns play soundEngine[25]
        /// here, while the rocket and laser handle their own effects.
        /// </summary>
        private void fireBullet()
        {
            if (gunType == 0)
            {
                SoundHelper.PlaySound(game.soundEngine[25], game.soundVolume, 0.05f, 0.5f, 0f);
                fireSingleShot();
            }

            if (gunType == 1)
            {
                SoundHelper.PlaySound(game.soundEngine[25], game.soundVolume, 0.05f, 0.5f, 0f);
                fireSpreader();
            }

            if (gunType == 2)
            {
                fireRocket();
            }

            if (gunType == 3)
            {
                fireLaser();
            }
        }

        /// <summary>
        /// Fires the laser. Any beam this player already has is destroyed and replaced, and the gun
        /// cools for 10 frames. While the laser gun is in use, updatePower calls updateLaser each
        /// frame to keep the beam on the turret.
        /// </summary>
        private void fireLaser()
        {
            gunEnabled = false;
            gunCooldown = 10;

            LaserManager lm = (LaserManager)Game.Services.GetService(typeof(LaserManager));

            float bulletRotation = spriteRotation;
            Vector2 leadPoint = getLeadPoint();
            // The beam starts 150 pixels beyond the lead point, in the aim direction, and moves at
            // 20 pixels per frame along the aim.
            Vector2 pointLeadPosition = Helper.RotatePoints(getCenterPoint(), spriteRotation, new Vector2(leadPoint.X, leadPoint.Y - 150f));

            float moveMag = 20f;
            Vector2 laserVelocity = moveMag * Helper.RotationToVector2(bulletRotation);

            if (laserIndex != -1)
            {
                lm.getLaser(laserIndex).destroyObject();
            }

            laserIndex = lm.addLaser(laserVelocity, pointLeadPosition, bulletRotation, playerIndex, 1f, 0);

            shotFired = 10;
        }

        /// <summary>
        /// Re-anchors the live beam to the current aim and position, using the same 150-pixel
        /// offset and speed as fireLaser. It does nothing once the beam is gone or has no life
        /// left.
        /// </summary>
        private void updateLaser()
        {
            if (laserIndex == -1)
            {
                return;
            }

            LaserManager lm = (LaserManager)Game.Services.GetService(typeof(LaserManager));

            if (!(lm.getLaser(laserIndex).exists && lm.getLaser(laserIndex).life > 0))
            {
                return;
            }

            float bulletRotation = spriteRotation;
            Vector2 leadPoint = getLeadPoint();
            Vector2 pointLeadPosition = Helper.RotatePoints(getCenterPoint(), spriteRotation, new Vector2(leadPoint.X, leadPoint.Y - 150f));

            float moveMag = 20f;
            Vector2 laserVelocity = moveMag * Helper.RotationToVector2(bulletRotation);

            lm.updateLaser(laserIndex, laserVelocity, pointLeadPosition, bulletRotation, playerIndex);
        }

        /// <summary>
        /// One bullet at 20 pixels per frame from the turret's lead point. The gun then cools for
        /// 10 frames, or 30 for a charged shot, and the muzzle flash runs for 10 draws.
        /// </summary>
        private void fireSingleShot()
        {
            gunEnabled = false;

            if (chargedShot)
            {
                gunCooldown = 30;
            }
            else
            {
                gunCooldown = 10;
            }

            BulletManager bm = (BulletManager)Game.Services.GetService(typeof(BulletManager));

            float bulletRotation = spriteRotation;
            Vector2 pointLeadPosition = Helper.RotatePoints(getCenterPoint(), spriteRotation, getLeadPoint());

            float moveMag = 20f;
            Vector2 bulletVelocity = moveMag * Helper.RotationToVector2(bulletRotation);
            bm.addBulletBasic(bulletVelocity, pointLeadPosition, bulletRotation, chargedShot, damageMultiplier, playerIndex);

            shotFired = 10;
        }

        /// <summary>
        /// Five bullets fan out from the lead point: one along the aim and two on each side, the
        /// outer offset twice the inner. They travel at half the single-shot speed and deal 75%
        /// damage each, so all five hitting total 3.75 times the damage of one shot.
        /// </summary>
        private void fireSpreader()
        {
            gunEnabled = false;

            if (chargedShot)
            {
                gunCooldown = 30;
            }
            else
            {
                gunCooldown = 10;
            }

            BulletManager bm = (BulletManager)Game.Services.GetService(typeof(BulletManager));

            float bulletRotation = spriteRotation;
            Vector2 pointLeadPosition = Helper.RotatePoints(getCenterPoint(), spriteRotation, getLeadPoint());

            float moveMag = 10f;
            Vector2 bulletVelocity = moveMag * Helper.RotationToVector2(bulletRotation);
            bm.addBulletBasic(bulletVelocity, pointLeadPosition, bulletRotation, chargedShot, damageMultiplier * 0.75f, playerIndex);

            bulletRotation = spriteRotation + 0.25132743f;
            bulletVelocity = moveMag * Helper.RotationToVector2(bulletRotation);
            bm.addBulletBasic(bulletVelocity, pointLeadPosition, bulletRotation, chargedShot, damageMultiplier * 0.75f, playerIndex);

            bulletRotation = spriteRotation + 0.50265485f;
            bulletVelocity = moveMag * Helper.RotationToVector2(bulletRotation);
            bm.addBulletBasic(bulletVelocity, pointLeadPosition, bulletRotation, chargedShot, damageMultiplier * 0.75f, playerIndex);

            bulletRotation = spriteRotation - 0.25132743f;
            bulletVelocity = moveMag * Helper.RotationToVector2(bulletRotation);
            bm.addBulletBasic(bulletVelocity, pointLeadPosition, bulletRotation, chargedShot, damageMultiplier * 0.75f, playerIndex);

            bulletRotation = spriteRotation - 0.50265485f;
            bulletVelocity = moveMag * Helper.RotationToVector2(bulletRotation);
            bm.addBulletBasic(bulletVelocity, pointLeadPosition, bulletRotation, chargedShot, damageMultiplier * 0.75f, playerIndex);

            shotFired = 10;
        }

        /// <summary>
        /// One rocket at 5 pixels per frame with 2.5 times damage, aimed at curTarget, which only
        /// the AI sets. The gun cools for 20 frames. No muzzle flash is set.
        /// </summary>
        private void fireRocket()
        {
            gunEnabled = false;
            gunCooldown = 20;

            RocketManager rm = (RocketManager)Game.Services.GetService(typeof(RocketManager));

            float bulletRotation = spriteRotation;
            Vector2 pointLeadPosition = Helper.RotatePoints(getCenterPoint(), spriteRotation, getLeadPoint());

            float moveMag = 5f;
            Vector2 bulletVelocity = moveMag * Helper.RotationToVector2(bulletRotation);
            rm.addBulletBasic(bulletVelocity, pointLeadPosition, bulletRotation, playerIndex, curTarget, true, false, 2.5f * damageMultiplier, 1f);
        }

        /// <summary>
        /// Tip of the turret before rotation: half the turret frame's height above the centre, 48
        /// pixels for the 96-tall frame. Callers turn it by the aim through Helper.RotatePoints.
        /// For example, a player at (600, 400) has a lead point at (600, 352), and fireLaser's
        /// offset puts the beam at (600, 202) before turning.
        /// </summary>
        private Vector2 getLeadPoint()
        {
            Vector2 leadPosition = new Vector2(position.X, position.Y - currentFrame.Height / 2);

            return leadPosition;
        }

        private Vector2 getCenterPoint()
        {
            return new Vector2(position.X, position.Y);
        }

        private SolnoVo.Core.GameScene getActionScene()
        {
            foreach (System.Object item in this.Game.Components)
            {
                GameComponent curComponent = (GameComponent)item;

                if (curComponent is ActionScene)
                {
                    return (ActionScene)curComponent;
                }
            }

            return null;
        }

        /// <summary>
        /// Without a shield, the base test is used. With one, the player is hit if any of the
        /// rectangle's four corners or four edge midpoints lies within 60 pixels of the centre. For
        /// example, a 20 × 20 box whose upper left corner is at (650, 400) hits a shielded player
        /// at (600, 400), because that corner is 50 pixels away.
        /// </summary>
        public override bool CheckCollision(Rectangle rect)
        {
            if (!isShieldPower)
                return base.CheckCollision(rect);
            float pointRadius = 60f;

            Vector2 upperLeft = new Vector2((float)rect.X, (float)rect.Y);
            Vector2 upperMid = new Vector2((float)rect.X + rect.Width / 2, (float)rect.Y);
            Vector2 upperRight = new Vector2((float)rect.X + rect.Width, (float)rect.Y);

            Vector2 middleRight = new Vector2((float)rect.X + rect.Width, (float)rect.Y + rect.Height / 2);
            Vector2 lowerLeft = new Vector2((float)rect.X, (float)rect.Y + rect.Height);
            Vector2 middleLeft = new Vector2((float)rect.X, (float)rect.Y + rect.Height / 2);

            Vector2 lowerRight = new Vector2((float)rect.X + rect.Width, (float)rect.Y + rect.Height);
            Vector2 lowerMid = new Vector2((float)rect.X + rect.Width / 2, (float)rect.Y + rect.Height);

            if (Vector2.Distance(upperLeft, position) < pointRadius)
                return true;
            if (Vector2.Distance(upperRight, position) < pointRadius)
                return true;
            if (Vector2.Distance(lowerLeft, position) < pointRadius)
                return true;
            if (Vector2.Distance(lowerRight, position) < pointRadius)
                return true;
            if (Vector2.Distance(upperMid, position) < pointRadius)
                return true;
            if (Vector2.Distance(middleRight, position) < pointRadius)
                return true;
            if (Vector2.Distance(middleLeft, position) < pointRadius)
                return true;
            if (Vector2.Distance(lowerMid, position) < pointRadius)
                return true;

            return false;
        }

        private void HandlePlayer2KeyBoard()
        { }

        /// <summary>
        /// The collision box is only 10 × spriteScale pixels square, centred on the position, far
        /// smaller than the sprite. At scale 1 it runs from (x − 5, y − 5) to (x + 5, y + 5).
        /// </summary>
        public override void SetBounds()
        {
            float boundingWidth = 10f;
            curBounds = new Rectangle((int)(position.X - (boundingWidth * spriteScale) / 2),
            (int)(position.Y - (boundingWidth * spriteScale) / 2),
            (int)(boundingWidth * spriteScale),
            (int)(boundingWidth * spriteScale));
        }

        public override Rectangle GetBounds()
        {
            return curBounds;
        }

        /// <summary>
        /// Draws a translucent backing behind text lines, sized to the widest line plus 3 pixels
        /// and cut from the texture at x 1100. It is drawn at half scale, centred on the given
        /// point, to match drawText's half-scale text.
        /// </summary>
        private void drawBackground(string[] TextToDraw, Vector2 position)
        {
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
            Vector2 dimensions = font.MeasureString(TextToDraw[0]);

            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 curVector = font.MeasureString(TextToDraw[i]);

                if (curVector.X > dimensions.X)
                    dimensions = curVector;
            }

            Rectangle textBackgroundFrame = new Rectangle(1100, 0, (int)dimensions.X + 3,
                (int)dimensions.Y * TextToDraw.Length + 3);

            spriteBatch.Draw(texture, position, textBackgroundFrame,
           new Color(Color.White, 150), 0f,
                   new Vector2(textBackgroundFrame.Width / 2, textBackgroundFrame.Height / 2),
           0.5f, SpriteEffects.None, 1f);
        }

        /// <summary>
        /// Draws lines centred as a block on the given point, each with a black copy one pixel down
        /// and right behind it. When centerText is set each line is centred on its own width;
        /// otherwise every line uses the widest line's origin.
        /// </summary>
        private void drawText(string[] TextToDraw, Vector2 position, bool centerText, Color color)
        {
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            float lineSeperation = font.MeasureString(TextToDraw[0]).Y;

            Vector2 curVector = font.MeasureString(TextToDraw[0]);

            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 dimensions = font.MeasureString(TextToDraw[i]);

                if (dimensions.X > curVector.X)
                    curVector = dimensions;
            }

            // The first line is raised by half the height of the lines below it. For example,
            // three lines of height 20 start 20 pixels above the point.
            Vector2 textPosition =
                new Vector2(position.X, position.Y - ((TextToDraw.Length - 1) * lineSeperation / 2));

            for (int i = 0; i < TextToDraw.Length; i++)
            {
                if (centerText)
                    curVector = font.MeasureString(TextToDraw[i]);
                spriteBatch.DrawString(font, TextToDraw[i], new Vector2(textPosition.X + 1f, textPosition.Y + 1f),
                        new Color(Color.Black.R, Color.Black.G, Color.Black.B, (byte)255), 0f,
                        new Vector2(curVector.X / 2f, curVector.Y / 2f),
                        0.5f, SpriteEffects.None, 1f);
                spriteBatch.DrawString(font, TextToDraw[i], new Vector2(textPosition.X, textPosition.Y),
                        new Color(color.R, color.G, color.B, (byte)255), 0f,
                        new Vector2(curVector.X / 2f, curVector.Y / 2f),
                        0.5f, SpriteEffects.None, 1f);
                textPosition = new Vector2(textPosition.X, textPosition.Y + lineSeperation);
            }
        }

        /// <summary>
        /// Intentionally draws nothing. The player is drawn only through DrawGround, DrawShadow,
        /// DrawBase, DrawHUD and DrawShield.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws the turret through the base sprite. Outside build mode, while shotFired lasts, it
        /// also draws a muzzle flash tinted by player colour: red, blue, green or yellow for
        /// players One to Four.
        /// </summary>
        public void DrawBase(GameTime gameTime)
        {
            if (!exists || life <= 0f)
            {
                return;
            }

            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            if (!buildMode)
            {
                Color playerColor = Color.Red;

                if (playerIndex == PlayerIndex.One)
                {
                    playerColor = Color.Red;
                }

                if (playerIndex == PlayerIndex.Two)
                {
                    playerColor = Color.Blue;
                }

                if (playerIndex == PlayerIndex.Three)
                {
                    playerColor = new Color(0, 255, 0);
                }

                if (playerIndex == PlayerIndex.Four)
                {
                    playerColor = Color.Yellow;
                }

                if (shotFired > 0)
                {
                    //muzzle flash at actual rotation
                    Vector2 origin = new Vector2(muzzleFlashFrame.Width / 2, 175);
                    // The origin sits 175 pixels down the 100-tall flash frame, so the flash is
                    // drawn well ahead of the centre along the aim.
                    spriteBatch.Draw(texture, getCenterPoint(), muzzleFlashFrame,
                        new Color(playerColor, 200), spriteRotation, origin,
                        0.5f, SpriteEffects.None, 0f);

                    // The flash is counted down here, in the draw pass, so it lasts for 10 draws
                    // after a shot.
                    shotFired--;
                }
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws the legs at walkRotation, under the turret. They are hidden in build mode and
        /// after death.
        /// </summary>
        public void DrawGround(GameTime gameTime)
        {
            if (!exists || life <= 0f)
            {
                return;
            }

            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            if (!buildMode)
            {
                Vector2 origin = new Vector2(currentWalkFrame.Width / 2f, currentWalkFrame.Height / 2f);

                spriteBatch.Draw(marineTexture, getCenterPoint(), currentWalkFrame,
                    Color.White, walkRotation, origin,
                    1f, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Draws the legs again, offset 5 pixels right and 5 up, in black at alpha 80, as a shadow
        /// before the base sprite's own shadow.
        /// </summary>
        public override void DrawShadow()
        {
            if (!exists || life <= 0f)
            {
                return;
            }

            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            if (!buildMode)
            {
                Vector2 origin = new Vector2(currentWalkFrame.Width / 2f, currentWalkFrame.Height / 2f);
                Vector2 pos = new Vector2(position.X + 5f, position.Y - 5f);
                spriteBatch.Draw(marineTexture, pos, currentWalkFrame,
                    new Color(Color.Black, 80), walkRotation, origin,
                    spriteScale, SpriteEffects.None, 0f);
            }

            base.DrawShadow();
        }

        /// <summary>
        /// Draws either the build tooltip, in build mode, or a 450-pixel aim line at three-quarter
        /// scale, centred on the player and tinted by player colour. While a bomb is counting down,
        /// it also adds a flashing bomb icon above the player with the seconds left.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            if (!exists || life <= 0f)
            {
                return;
            }

            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

            if (buildMode)
            {
                DrawBuildTooltip();
            }
            else
            {
                Vector2 origin = new Vector2(currentWalkFrame.Width / 2f, currentWalkFrame.Height / 2f);

                Color playerColor = Color.Red;

                if (playerIndex == PlayerIndex.One)
                {
                    playerColor = Color.Red;
                }

                if (playerIndex == PlayerIndex.Two)
                {
                    playerColor = Color.Blue;
                }

                if (playerIndex == PlayerIndex.Three)
                {
                    playerColor = new Color(0, 255, 0);
                }

                if (playerIndex == PlayerIndex.Four)
                {
                    playerColor = Color.Yellow;
                }

                Rectangle aimLineFrame = new Rectangle(480, 0, 40, 450);
                origin = new Vector2(aimLineFrame.Width / 2, aimLineFrame.Height / 2);
                spriteBatch.Draw(texture, getCenterPoint(), aimLineFrame,
                    new Color(playerColor, 200), spriteRotation, origin,
                    0.75f, SpriteEffects.None, 0f);
            }

            if (isBombPower)
            {
                Color tempColor = Color.White;
                int bombFlash = 2;
                // The icon's alpha ramps over a 200-frame period between 55 and 253. For example,
                // 240 frames left gives 240 % 200 = 40, under 100, so alpha is 55 + 2 × 40 = 135;
                // 150 left gives 255 − 2 × 50 = 155.
                if (bombCooldown % (400 / bombFlash) >= 200 / bombFlash)
                {
                    tempColor.A = (byte)((255 - bombFlash * (bombCooldown % (200 / bombFlash))));
                }
                else
                {
                    tempColor.A = (byte)((55 + bombFlash * (bombCooldown % (200 / bombFlash))));
                }

                Rectangle bombGraphicFrame = new Rectangle(0, 150, 80, 55);

                spriteBatch.Draw(texture, new Vector2(position.X + 8, position.Y - 60), bombGraphicFrame,
                    tempColor, 0f, new Vector2(40, 27.5f),
                    0.5f, SpriteEffects.None, 0f);

                // This shows whole seconds rounded down plus one, at 60 frames a second. For example
                // 240 frames shows 5, and 1 frame shows 1.
                int secCount = (bombCooldown + 60) / 60;

                string[] TextToDraw = new string[1];
                TextToDraw[0] = secCount.ToString();
                drawText(TextToDraw, new Vector2(position.X, position.Y - 60), true, Color.White);
            }
        }

        /// <summary>
        /// Draws the tile highlight, then a price panel in this player's quarter of the screen. On
        /// this player's own building the panel shows the refund and the upgrade price; on a free
        /// buildable tile it shows the build prices. Nothing else is drawn otherwise. Calling
        /// ableToUpgrade here also refreshes the labels every frame.
        /// </summary>
        private void DrawBuildTooltip()
        {
            if (buildMode)
            {
                string[] TextToDraw = new string[1];

                SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));
                spriteBatch.Draw(texture, tileBasedBuildPosition, buildFrame, new Color(buildTileColor, 150), 0f,
                    new Vector2(20, 20),
                    1f, SpriteEffects.None, 1f);

                spriteBatch.Draw(texture, tileBasedBuildPosition, buildOuterFrame, new Color(Color.White, 150), 0f,
                    new Vector2(20, 20),
                    1f, SpriteEffects.None, 1f);

                Vector2 drawPosition = Vector2.Zero;

                // Panel centres: One at (400, 150), Two at (880, 150), Three at (400, 570), Four
                // at (880, 570).
                if (playerIndex == PlayerIndex.One)
                {
                    drawPosition = new Vector2(400f, 150f);
                }

                if (playerIndex == PlayerIndex.Two)
                {
                    drawPosition = new Vector2(880f, 150f);
                }

                if (playerIndex == PlayerIndex.Three)
                {
                    drawPosition = new Vector2(400f, 150f + 420f);
                }

                if (playerIndex == PlayerIndex.Four)
                {
                    drawPosition = new Vector2(880f, 150f + 420f);
                }

                if (ableToUpgrade())
                {
                    spriteBatch.Draw(texture, drawPosition, new Rectangle(400, 700, 178, 180), new Color(Color.White, 200), 0f,
                    new Vector2(178 / 2, 180 / 2),
                    1f, SpriteEffects.None, 1f);

                    TextToDraw[0] = sell_string;

                    drawBackground(TextToDraw, new Vector2(drawPosition.X + 55f, drawPosition.Y + 30f));
                    drawText(TextToDraw, new Vector2(drawPosition.X + 55f, drawPosition.Y + 30f), true, Color.White);

                    TextToDraw[0] = upgrade_string;
                    drawBackground(TextToDraw, new Vector2(drawPosition.X + 0f, drawPosition.Y + 75f));
                    drawText(TextToDraw, new Vector2(drawPosition.X + 0f, drawPosition.Y + 75f), true, Color.White);

                    return;
                }

                // The prices sit left, right, below and above the panel: rocket, ice, barrier and
                // laser. This is the same layout as the X, B, A and Y buttons that build them.
                if (ableToBuild())
                {
                    TextToDraw[0] = ROCKETCOST_STRING;

                    drawBackground(TextToDraw, new Vector2(drawPosition.X - 65f, drawPosition.Y + 15f));
                    drawText(TextToDraw, new Vector2(drawPosition.X - 65f, drawPosition.Y + 15f), true, Color.White);

                    TextToDraw[0] = ICECOST_STRING;
                    drawBackground(TextToDraw, new Vector2(drawPosition.X + 65f, drawPosition.Y + 15f));
                    drawText(TextToDraw, new Vector2(drawPosition.X + 65f, drawPosition.Y + 15f), true, Color.White);

                    TextToDraw[0] = BARRIERCOST_STRING;
                    drawBackground(TextToDraw, new Vector2(drawPosition.X + 00f, drawPosition.Y + 70f));
                    drawText(TextToDraw, new Vector2(drawPosition.X + 00f, drawPosition.Y + 70f), true, Color.White);

                    RoundManager rm = (RoundManager)Game.Services.GetService(typeof(RoundManager));

                    if (rm.roundNum >= 10) //if past wave 10
                    {
                        spriteBatch.Draw(texture, new Vector2(drawPosition.X + 00f, drawPosition.Y - 65f), laserTooltipFrame, new Color(Color.White, 200), 0f,
                                new Vector2(25, 15),
                                1f, SpriteEffects.None, 0f);

                        TextToDraw[0] = LASERCOST_STRING;
                        drawBackground(TextToDraw, new Vector2(drawPosition.X + 00f, drawPosition.Y - 90f));
                        drawText(TextToDraw, new Vector2(drawPosition.X + 00f, drawPosition.Y - 90f), true, Color.White);
                    }
                    // The panel art is drawn last, at depth 1, the same depth as the price labels.
                    spriteBatch.Draw(texture, drawPosition, new Rectangle(0, 700, 178, 180), new Color(Color.White, 200), 0f,
                        new Vector2(178 / 2, 180 / 2),
                        1f, SpriteEffects.None, 1f);
                }
            }
        }

        /// <summary>
        /// Draws the shield ring while the shield lasts, fading in over its last 100 frames and
        /// cycling colour as shieldCooldown falls. Red and blue swap over 127.5-frame halves, and
        /// green over 255-frame halves.
        /// </summary>
        public void DrawShield(GameTime gameTime)
        {
            if (isShieldPower)
            {
                if (!exists || life <= 0f)
                {
                    return;
                }

                SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(typeof(SpriteBatch));

                //display the shield
                int tempShieldFade = shieldCooldown;
                // Alpha is the remaining time, capped at 100, so the ring only fades in its final
                // 100 frames.
                if (tempShieldFade > 100)
                {
                    tempShieldFade = 100;
                }

                Color tempColor = new Color(Color.Black, (byte)tempShieldFade);
                float rainbowScale = 2f;
                // For example, with 600 frames left: 600 % 255 = 90 is under 127.5 and 600 % 127.5
                // = 90, giving red 255 − 180 = 75 and blue 180. Then 600 % 510 = 90 is under 255,
                // giving green 255 − 90 = 165.
                if (shieldCooldown % ((255f * 2f) / rainbowScale) >= 255f / rainbowScale)
                {
                    tempColor.B = (byte)(255f - rainbowScale * (shieldCooldown % (255f / rainbowScale)));
                    tempColor.R = (byte)(rainbowScale * (shieldCooldown % (255f / rainbowScale)));
                }
                else
                {
                    tempColor.R = (byte)(255f - rainbowScale * (shieldCooldown % (255f / rainbowScale)));
                    tempColor.B = (byte)(rainbowScale * (shieldCooldown % (255f / rainbowScale)));
                }

                if (shieldCooldown % ((255f * 4f) / rainbowScale) >= (255f * 2f) / rainbowScale)
                {
                    tempColor.G = (byte)(shieldCooldown % ((255f * 2f) / rainbowScale));
                }
                else
                {
                    tempColor.G = (byte)(255f - shieldCooldown % ((255f * 2f) / rainbowScale));
                }

                spriteBatch.Draw(texture, position, shieldFrame, tempColor, 0f,
                    new Vector2(40, 40),
                    1f, SpriteEffects.None, 0f);
            }
        }
    }
}
