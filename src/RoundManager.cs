/*
 * Runs the wave loop of a round-based defense game, one Update call per tick. A between-rounds
 * countdown (startCooldown) fires bunker warnings, powerup spawning and text fades at fixed
 * values. After it, regular enemies and bosses are released at random intervals spread over a
 * fixed round time. Every 121 ticks Update checks whether all spawns are used and no enemy is
 * alive; if so, spawnNewRound advances roundNum, sets counts, enemy level, player damage and
 * per-hit currency, and queues round text or an optional tooltip. DrawHUD, called from outside,
 * draws the round badge, skip prompt and tooltips during the countdown, and Reset restores the
 * state before round 1.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SolnoVo
{
    /// <summary>
    /// Every service used here (SpriteBatch, EnemyOneManager, Bunker, TextManager, PowerupManager,
    /// PlayerManager and the tower managers) comes from Game.Services. All durations are counts of
    /// Update or DrawHUD calls, called ticks below.
    /// </summary>
    public class RoundManager : DrawableGameComponent
    {
        #region Fields
        protected SpriteBatch spriteBatch;
        /// <summary>
        /// Length in ticks of the break before each round from round 2 on; round 1 uses 900
        /// instead. Other thresholds derive from it: the fade-in during the first 100 ticks, the
        /// skip prompt from 1800 down, and the round-40 events at 2050 and 1600.
        /// </summary>
        private int defaultStartCooldown = 2100;
        /// <summary>
        /// Tick budget that spawn gaps are spread across. roundTimeLeft restarts from it each
        /// round, and powerups get 1800 - 180 = 1620 ticks.
        /// </summary>
        private int defaultRoundTime = 1800;
        /// <summary>
        /// Level passed to every spawned enemy. spawnNewRound recomputes it from the round's tens
        /// digit, the bomb bonus, the difficulty and the round 1 and 2 reductions.
        /// </summary>
        private int enemyLevel = 1;

        /// <summary>
        /// Per-round tooltip flags. spawnNewRound clears them; the round-5 case or
        /// displayOptionalTooltips sets them; DrawHUD and DrawBuildTooltip read them and clear them
        /// once the prompted building exists.
        /// </summary>
        bool drawBuildTooltip = false;
        bool drawFlareTooltip = false;
        bool drawBarrierTooltip = false;
        bool drawIceTooltip = false;
        bool drawRocketTooltip = false;
        bool drawLaserTooltip = false;

        /// <summary>
        /// Nothing in this class sets these to true. displayOptionalTooltips reads them to skip
        /// prompts for buildings already built, and Reset clears them.
        /// </summary>
        public bool firstBarrierBuilt = false;
        public bool firstIceTowerBuilt = false;
        public bool firstRocketTowerBuilt = false;
        public bool firstLaserTowerBuilt = false;

        /// <summary>
        /// Once-per-game guards for each optional hint. Unlike the draw flags, spawnNewRound leaves
        /// them alone and only Reset clears them, so each hint shows at most once per game.
        /// </summary>
        bool tooltipBuildPlayed = false;
        bool tooltipIcePlayed = false;
        bool tooltipRocketPlayed = false;
        bool tooltipLaserPlayed = false;
        bool tooltipIceSavePlayed = false;
        bool tooltipTurretVisibilityPlayed = false;

        /// <summary>
        /// Stays 0 until round 1 is set up. spawnNewRound increments it before anything else reads
        /// it, and round 40 is handled as the end of the game.
        /// </summary>
        public int roundNum = 0;

        /// <summary>
        /// Target payout for killing a whole round's wave; hitCurrency is derived from it.
        /// </summary>
        float defaultRoundCurrency = 4000f;

        /// <summary>
        /// True until round 1 has been set up. It selects the starting-money branch instead of the
        /// all-clear announcement in spawnNewRound.
        /// </summary>
        protected bool isFirstRound = true;
        /// <summary>
        /// Ticks left before the next round-done check. It counts 120 down to 0 and only moves once
        /// the break is over.
        /// </summary>
        private int finishCooldown = 0;
        /// <summary>
        /// Ticks left in the break before a round. While it is above zero, Update only runs the
        /// timed events and the decrement.
        /// </summary>
        private int startCooldown = 0;

        private EnemyOneManager enemies;

        /// <summary>
        /// Spawns still owed this round. They count down as enemies are released, and a round can
        /// only end once both are zero.
        /// </summary>
        int numBoss = 0;
        int numEnemyOne = 0;
        /// <summary>
        /// Copy of the regular-enemy count, taken after the per-round overrides but before
        /// difficulty scaling.
        /// </summary>
        int startEnemyOne = 0;
        bool isBombRound = false;
        string RoundString = "Round";

        /// <summary>
        /// Tick counters and drawn gaps for the two spawn streams. Both reset to zero each round,
        /// so each stream's first enemy appears on the first active tick.
        /// </summary>
        protected int elapsedTime;
        protected int timeTillSpawn;
        protected int elapsedTimeBoss;
        protected int timeTillSpawnBoss;
        /// <summary>
        /// Counts down from defaultRoundTime once the break ends and keeps falling below zero while
        /// spawns are still owed. It is divided by the remaining count to size each gap.
        /// </summary>
        protected int roundTimeLeft;

        protected Game1 game;

        protected Texture2D texture;
        protected readonly SpriteFont font;

        /// <summary>
        /// Money per hit for the current round; within this class only spawnNewRound sets it.
        /// </summary>
        public float hitCurrency;
        #endregion

        public RoundManager(Game curGame, ref Texture2D theTexture, SpriteFont font)
            : base(curGame)
        {
            // SpriteBatch and EnemyOneManager are fetched once here, so both must be registered in
            // Game.Services before this component is built; a missing service leaves the field
            // null.
            spriteBatch = (SpriteBatch)Game.Services.GetService(
                typeof(SpriteBatch));

            texture = theTexture;
            this.font = font;
            // The cast requires the host to be Game1, whose Width, Height, sounds, songs, skill
            // level and scene are used throughout.
            game = (Game1)curGame;

            enemies = (EnemyOneManager)Game.Services.GetService(
                typeof(EnemyOneManager));
        }

        #region Methods
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Restores the pre-game state. With roundNum, startCooldown and finishCooldown at 0 and no
        /// spawns owed, the next Update runs the round check at once; if no enemies are alive,
        /// round 1 starts. Timers, enemyLevel and hitCurrency are left alone because spawnNewRound
        /// overwrites them.
        /// </summary>
        public void Reset()
        {
            roundNum = 0;
            isFirstRound = true;
            finishCooldown = 0;
            startCooldown = 0;

            numEnemyOne = 0;
            startEnemyOne = 0;
            numBoss = 0;

            drawBuildTooltip = false;
            drawFlareTooltip = false;
            drawBarrierTooltip = false;
            drawIceTooltip = false;
            drawRocketTooltip = false;
            firstLaserTowerBuilt = false;
            drawLaserTooltip = false;
            firstRocketTowerBuilt = false;
            firstIceTowerBuilt = false;
            tooltipTurretVisibilityPlayed = false;
            firstBarrierBuilt = false;

            tooltipBuildPlayed = false;
            tooltipIcePlayed = false;
            tooltipRocketPlayed = false;
            tooltipLaserPlayed = false;
            tooltipIceSavePlayed = false;
            isBombRound = false;
        }

        /// <summary>
        /// The order is needed: the game-beat, powerup, warning and fade checks all compare
        /// startCooldown before it is decremented, so each fires on exactly one tick of the
        /// countdown. After the break, each tick lowers roundTimeLeft, runs both spawn streams, and
        /// every 121st tick checks whether the round is over.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            handleGameBeat();
            updatePowerups();

            // Display warnings around the bunker
            if (startCooldown == 240)
            {
                // With 240 ticks left, four warnings go up 45 pixels left of, right of, above and
                // below the screen centre, each given 240, the same number of ticks still left in
                // the break.
                Bunker bunk = (Bunker)Game.Services.GetService(typeof(Bunker));
                bunk.SetWarning(240, new Vector2(game.Width / 2 - 45, game.Height / 2));
                bunk.SetWarning(240, new Vector2(game.Width / 2 + 45, game.Height / 2));
                bunk.SetWarning(240, new Vector2(game.Width / 2, game.Height / 2 - 45));
                bunk.SetWarning(240, new Vector2(game.Width / 2, game.Height / 2 + 45));
                SoundHelper.PlaySound(game.soundUI[6], game.soundVolume, .2f, 0f, .5f);
            }

            // Fade out text
            if (startCooldown == 100)
            {
                TextManager txt = (TextManager)Game.Services.GetService(typeof(TextManager));
                // Fades text slot 0 when 100 ticks remain; DrawBuildTooltip stops rewriting that
                // slot at the same value.
                txt.fadeText(0);
            }

            // The early return skips the spawn streams, the finish-check timer and base.Update for
            // the whole break.
            if (startCooldown > 0)
            {
                startCooldown--;
                return;
            }

            roundTimeLeft--;
            updateEnemyOne(gameTime);
            updateBoss(gameTime);

            if (finishCooldown == 0)
            {
                // The check runs once, then finishCooldown 120 makes the next one wait 120 more
                // ticks. A round therefore ends up to 121 ticks after the last enemy dies.
                bool done = checkRoundDone();

                finishCooldown = 120;
                if (done)
                {
                    // spawnNewRound runs first, so roundNum is already the new round here. Round 1
                    // gets a 900-tick break; later rounds get 2100.
                    spawnNewRound();

                    if (roundNum == 1)
                    {
                        startCooldown = 900;
                    }
                    else
                    {
                        startCooldown = defaultStartCooldown;
                    }
                }
            }
            else
            {
                finishCooldown--;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Runs before the 240-tick warning in the same countdown. With 300 ticks left it starts
        /// powerups for 1620 ticks, and on bomb rounds bomb drops for the same span. SkipWait stops
        /// at 301 so that this still fires.
        /// </summary>
        private void updatePowerups()
        {
            if (startCooldown == 300)
            {
                PowerupManager pow = (PowerupManager)Game.Services.GetService(
                    typeof(PowerupManager));

                pow.startSpawningPowerups(defaultRoundTime - 180);
                if (isBombRound)
                {
                    pow.spawnBombTime(defaultRoundTime - 180);
                }
            }
        }

        /// <summary>
        /// Acts only on round 40, whose break is always 2100 ticks because roundNum is not 1. Fifty
        /// ticks in (startCooldown 2050) it shows the win text for 2100 ticks and plays
        /// game.song[11]. Five hundred ticks in (1600) it sets GameOver and GameBeat. SkipWait and
        /// the round text in spawnNewRound both exclude round 40, so these ticks are reached.
        /// </summary>
        private void handleGameBeat()
        {
            if (roundNum == 40)
            {
                if (startCooldown == defaultStartCooldown-50)
                {
                    string[] tempText = new string[2];
                    tempText[0] = "CONGRATS!!! You built an impenetrable defense!!!";
                    if (game.skillLevel == 0)
                    {
                        tempText[1] = "You beat SolnoVo on easy mode!!!";
                    }
                    else if (game.skillLevel == 1)
                    {
                        tempText[1] = "You beat SolnoVo on normal mode!!!";
                    }
                    else if (game.skillLevel == 2)
                    {
                        tempText[1] = "You beat SolnoVo on hard mode!!!";
                    }
                    else if (game.skillLevel == 3)
                    {
                        tempText[1] = "You beat SolnoVo on nightmare mode!!!";
                    }

                    TextManager txt = (TextManager)Game.Services.GetService(typeof(TextManager));
                    txt.updateText(0, new Vector2(game.Width / 2, game.Height / 2), tempText, Color.White, defaultStartCooldown);

                    MediaPlayer.Play(game.song[11]);
                }

                if (startCooldown == defaultStartCooldown-500)
                {
                    game.actionScene.GameOver = true;
                    game.actionScene.GameBeat = true;
                }
            }
        }

        /// <summary>
        /// Releases one regular enemy each time elapsedTime passes the drawn gap, then draws a new
        /// gap from the remaining time divided by the remaining count. Example: 1799 ticks left and
        /// 25 owed gives an average of 71 and Helper.RandomBetween(35, 71). Both counters start at
        /// 0, so the first enemy spawns on the first tick. After each spawn elapsedTime drops back
        /// to 1, so the next enemy follows exactly the new gap later.
        /// </summary>
        private void updateEnemyOne(GameTime gameTime)
        {
            if (numEnemyOne == 0)
            {
                return;
            }

            elapsedTime++;
            if (elapsedTime > timeTillSpawn)
            {
                elapsedTime -= timeTillSpawn;
                // The average is taken before numEnemyOne is decremented, so the enemy being
                // spawned still counts, and the guard at the top keeps the divisor nonzero. Once
                // roundTimeLeft reaches zero or below the average is zero or negative, and the
                // floor of 5 bounds how short the gap can be.
                int averageSpawnRate = determineAverageSpawnRate();
                timeTillSpawn =
                    (int)Helper.RandomBetween(averageSpawnRate / 2, averageSpawnRate);
                // don't want to have extremely long times since everythng has a random factor
                if (timeTillSpawn < 5)
                {
                    timeTillSpawn = 5;
                }

                // spawn another enemy
                enemies.addNewEnemy(enemyLevel, false);
                numEnemyOne--;
            }
        }

        /// <summary>
        /// Same scheme as updateEnemyOne with its own counters. It divides the remaining time by
        /// numBoss and passes true to addNewEnemy for a boss.
        /// </summary>
        private void updateBoss(GameTime gameTime)
        {
            if (numBoss == 0)
            {
                return;
            }

            elapsedTimeBoss++;
            if (elapsedTimeBoss > timeTillSpawnBoss)
            {
                elapsedTimeBoss -= timeTillSpawnBoss;
                int averageSpawnRate = determineAverageSpawnRateBoss();
                timeTillSpawnBoss =
                    (int)Helper.RandomBetween(averageSpawnRate / 2, averageSpawnRate);
                // don't want to have extremely long times since everythng has a random factor
                if (timeTillSpawnBoss < 5)
                {
                    timeTillSpawnBoss = 5;
                }

                // spawn another enemy
                enemies.addNewEnemy(enemyLevel,true);
                numBoss--;
            }
        }

        /// <summary>
        /// Integer division drops the remainder; the caller guarantees numEnemyOne is nonzero.
        /// </summary>
        private int determineAverageSpawnRate()
        {
            int averageSpawnRate = roundTimeLeft / numEnemyOne;

            return averageSpawnRate;
        }

        /// <summary>
        /// Same as determineAverageSpawnRate; updateBoss guarantees numBoss is nonzero.
        /// </summary>
        private int determineAverageSpawnRateBoss()
        {
            int averageSpawnRate = roundTimeLeft / numBoss;

            return averageSpawnRate;
        }

        /// <summary>
        /// A round is done only when neither stream owes a spawn and the enemy manager reports no
        /// live enemies, so survivors from a finished wave still hold it open.
        /// </summary>
        private bool checkRoundDone()
        {
            bool done = false;

            // have we spawned all of the enemys yet?
            if (numEnemyOne == 0 && numBoss == 0 && enemies.numEnemiesAlive() == 0)
            {
                done = true;
            }

            return done;
        }

        /// <summary>
        /// Sets up the next round in a fixed order: clear per-round flags and timers, advance
        /// roundNum, set damage, pay or announce, derive base counts from the round number, apply
        /// per-round overrides, then bomb and difficulty scaling, then hitCurrency, then the text.
        /// Because scaling comes after the switch, overrides such as the 100-enemy bomb rounds are
        /// scaled too.
        /// </summary>
        private void spawnNewRound()
        {
            drawBuildTooltip = false;
            drawFlareTooltip = false;
            drawBarrierTooltip = false;
            drawIceTooltip = false;
            drawRocketTooltip = false;
            drawLaserTooltip = false;
            isBombRound = false;

            // set all timers back to zero
            elapsedTime = 0;
            elapsedTimeBoss = 0;
            timeTillSpawn = 0;
            timeTillSpawnBoss = 0;

            // advance to the next round
            roundNum++;

            // reset time for this round
            roundTimeLeft = defaultRoundTime;

            // set player damage multiplier
            setPlayersDamageMultiplier();

            string[] tempText = new string[1];
            if (isFirstRound)
            {
                // roundNum is already 1 on the first call, so this pays (1 - 1) * 4000 = 0.
                givePlayersMoney(((roundNum - 1) * defaultRoundCurrency));
                isFirstRound = false;
            }
            else
            {
                // announce all clear if not first round
                Bunker bunk = (Bunker)Game.Services.GetService(typeof(Bunker));
                // From round 2 on, the bunker shows all-clear for the full 2100-tick break.
                bunk.SetAllClear(defaultStartCooldown);
                SoundHelper.PlaySound(game.soundUI[7], game.soundVolume);
            }
           
            // Rounds are grouped in tens. Round 23 gives multiplier 2 and relativeRound 3, so 20 +
            // 3 * 5 = 35 regular enemies at level (2 + 1) * 10 = 30 before scaling. Round 10 drops
            // back to 20 enemies but at level 20.
            int multiplier = (roundNum / 10);
            int relativeRound = roundNum % 10;

            // set number of enemies based on round relative to multiplier
            numEnemyOne = 20 + relativeRound*5;
            // set enemy level based on multiplier
            enemyLevel = (multiplier + 1) * 10;

            // boss starts coming early now
            if (roundNum > 9)
            {
                // Each later check replaces the earlier one. Truncating a value drawn between 0
                // and 1.9, 2.9 or 3.9 gives at most 1, 2 or 3 bosses above rounds 9, 22 and 32.
                // Rounds up to 9 keep numBoss as the finished round left it, which is 0.
                numBoss = (int)Helper.RandomBetween(0, 1.9f);
            }

            if (roundNum > 22)
            {
                numBoss = (int)Helper.RandomBetween(0, 2.9f);
            }

            if (roundNum > 32)
            {
                numBoss = (int)Helper.RandomBetween(0, 3.9f);
            }

            // Dusk comes at rounds 5, 15, 25 and 35, and dawn at 9, 19, 29 and 39. Rounds 12, 22
            // and 32 are boss-only with 12 bosses. Rounds 14, 24 and 34 are bomb rounds with 100
            // regular enemies and no bosses. Rounds without a case keep the one-element tempText
            // with a null entry, which later sends control to displayOptionalTooltips.
            switch (roundNum)
            {
                case (1):
                     tempText = new string[3];
                     if (game.gameType == (int)GameType.Defense)
                     {
                         tempText[0] = "Incoming! Protect your family's underground home from the swarm!";
                     }
                     else
                     {
                         tempText[0] = "Incoming! Protect yourself from the swarm!";
                     }
                    tempText[1] = "Move with the left thumbstick";
                    tempText[2] = "Fire by holding the right thumbstick in direction to aim";
                    break;
                case (5):
                    // The next spawnNewRound clears this flag again, so the flare prompt appears
                    // only during round 5's break.
                    drawFlareTooltip = true;
                    game.actionScene.initiateDusk();
                    tempText = new string[2];
                    tempText[0] = "The sun is going down, be sure to drop some flares";
                    tempText[1] = "Press A to drop flares";
                    break;
                case (6):
                    tempText = new string[2];
                    tempText[0] = "Turrets can only hit what they can see.";
                    tempText[1] = "Light their targets using flares at night.";
                    // Marked played so displayOptionalTooltips does not show this hint again.
                    tooltipTurretVisibilityPlayed = true;
                    break;
                case (9):
                    game.actionScene.initiateDawn();
                    // Forced to exactly one boss, replacing the random count drawn above.
                    numBoss = 1;
                    tempText = new string[2];
                    tempText[0] = "There's a berserker lurking out there somewhere";
                    tempText[1] = "Take it out before it rips apart your defenses!";
                    break;
                case (10):
                    tempText = new string[2];
                    tempText[0] = "Congrats! You have survived the first night!";
                    tempText[1] = "You can now build the laser turret!";
                    break;
                case (11):
                    tempText = new string[3];
                    tempText[0] = "You can sell buildings you own back for a full refund";
                    tempText[1] = "In build-mode, highlight over the building you want to sell";
                    tempText[2] = "Then Press B to sell it";
                    break;
                case (12):
                    numBoss = 12;
                    numEnemyOne = 0;
                    tempText = new string[1];
                    tempText[0] = "Berserkers.........Everywhere!";
                    break;
                case (13):
                    tempText = new string[2];
                    tempText[0] = "Try hitting multiple lizards at once with charged shot";
                    tempText[1] = "HOLD Right trigger while firing to charge your shot";
                    break;
                case (14):
                    tempText = new string[2];
                    tempText[0] = "It's Bomb time!";
                    tempText[1] = "Keep dropping bombs to clear the field";
                    isBombRound = true;
                    if (game.gameType == (int)GameType.Defense)
                    {
                        numEnemyOne = 100;
                    }
                    else
                    {
                        numEnemyOne = 100;
                    }
                    numBoss = 0;
                    break;
                case (15):
                    game.actionScene.initiateDusk();
                    break;
                case (16):
                    tempText = new string[3];
                    tempText[0] = "You can upgrade towers to make them more powerful";
                    tempText[1] = "In build-mode, highlight over the building you want to upgrade";
                    tempText[2] = "Then Press A to upgrade it";
                    break;
                case (17):
                    tempText = new string[2];
                    tempText[0] = "Try upgrading barriers to forcefields for an easy exit to your base";
                    tempText[1] = "Only you can pass through forcefields, enemies cannot";
                    break;
                case (19):
                    game.actionScene.initiateDawn();
                    break;
                case (20):
                    tempText = new string[2];
                    tempText[0] = "Congrats! You have survived another night!";
                    tempText[1] = "You have unlocked the laser-beam powerup!";
                    break;
                case (22):
                    numBoss = 12;
                    numEnemyOne = 0;
                    tempText = new string[1];
                    tempText[0] = "Berserkers.........Everywhere!";
                    break;
                case (24):
                    tempText = new string[2];
                    tempText[0] = "It's Bomb time!";
                    tempText[1] = "Keep dropping bombs to clear the field";
                    isBombRound = true;
                    if (game.gameType == (int)GameType.Defense)
                    {
                        numEnemyOne = 100;
                    }
                    else
                    {
                        numEnemyOne = 100;
                    }
                    numBoss = 0;
                    break;
                case (25):
                    game.actionScene.initiateDusk();
                    break;
                case (29):
                    game.actionScene.initiateDawn();
                    break;
                case (30):
                    tempText = new string[1];
                    tempText[0] = "Congrats! You have survived another night!";
                    break;
                case (32):
                    numBoss = 12;
                    numEnemyOne = 0;
                    tempText = new string[1];
                    tempText[0] = "Berserkers.........Everywhere!";
                    break;
                case (34):
                    tempText = new string[2];
                    tempText[0] = "It's Bomb time!";
                    tempText[1] = "Keep dropping bombs to clear the field";
                    isBombRound = true;
                    if (game.gameType == (int)GameType.Defense)
                    {
                        numEnemyOne = 100;
                    }
                    else
                    {
                        numEnemyOne = 100;
                    }
                    numBoss = 0;
                    break;
                case (35):
                    game.actionScene.initiateDusk();
                    break;
                case (39):
                    game.actionScene.initiateDawn();
                    break;
            }

            if (isBombRound)
            {
                // Bomb rounds raise the level by a quarter, truncated: round 14 goes from 20 to
                // 25.
                enemyLevel = (int)(enemyLevel * 1.25f);
            }

            startEnemyOne = numEnemyOne;

            // affect by difficulty
            if (game.skillLevel == 0)
            {
                // Difficulty scales the level after the bomb bonus, truncating at each step. Hard
                // round 14 becomes 25 * 1.25 = 31 with 100 * 1.1 = 110 enemies. Easy lowers only
                // the level, and skill 1 changes nothing.
                enemyLevel = (int)(enemyLevel * .75f);
            }
            if (game.skillLevel == 2)
            {
                enemyLevel = (int)(enemyLevel * 1.25f);
                numEnemyOne = (int)(numEnemyOne * 1.1f);
            }
            if (game.skillLevel == 3)
            {
                enemyLevel = (int)(enemyLevel * 1.6f);
                numEnemyOne = (int)(numEnemyOne * 1.1f);

            }

            if (roundNum == 1)
            {
                // Rounds 1 and 2 are softened after difficulty. On skill 1, round 1 ends at level
                // 10 / 5 = 2 and round 2 at 10 / 2 = 5.
                enemyLevel /= 5;
            }

            if (roundNum == 2)
            {
                enemyLevel /= 2;
            }

            // for the most part these all cancel out now, except for the people whose crazy amount of upgrades
            // makes the level almost not matter
            // Currency paid per hit, so that killing a round's whole wave pays about
            // defaultRoundCurrency. Example: level 10, 25 enemies, 0 bosses gives 4000 / 250 = 16
            // per hit. The divisor is zero if both counts are zero or enemyLevel is zero, which
            // gives float infinity or NaN rather than an exception.
            hitCurrency = defaultRoundCurrency / (enemyLevel*numEnemyOne + (enemyLevel/2)*numBoss);

            // display round text unless the game has been beaten
            if (roundNum != 0 && roundNum != 40)
            {
                // Scripted text for this round goes to slot 0 for 500 ticks at y 550 and takes the
                // place of any optional tooltip.
                if (tempText[0] != null)
                {
                    TextManager txt = (TextManager)Game.Services.GetService(typeof(TextManager));
                    txt.updateText(0, new Vector2(game.Width / 2, 550), tempText, Color.White, 500);
                }
                else
                {
                    displayOptionalTooltips();
                }
            }
        }

        /// <summary>
        /// Runs after roundNum is advanced, so it uses the new round. Rounds 1 to 9 get 2.5, rounds
        /// 10 to 39 get 2, and round 40 (tens digit 4) keeps 1. Nightmare (skill 3) multiplies by
        /// 1.2, so round 5 gives 2.5 * 1.2 = 3.0. Every player gets the same value.
        /// </summary>
        private void setPlayersDamageMultiplier()
        {
            // default damage multiplier should be 1
            float multi = 1;

            // adjust with round
            int multiplier = roundNum / 10;
            if (multiplier == 0)
            {
                multi = 2.5f;
            }
            if (multiplier == 1)
            {
                multi = 2f;
            }
            if (multiplier == 2)
            {
                multi = 2f;
            }
            if (multiplier == 3)
            {
                multi = 2f;
            }

            // adjust with difficulty
            if (game.skillLevel == 3)
            {
                multi *= 1.2f;
            }

            // set multiplers
            PlayerManager players = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            foreach (Player player in players.AllObjects)
            {
                player.damageMultiplier = multi;
            }
        }

        /// <summary>
        /// Picks at most one hint for a round without scripted text. Priority is the first build
        /// prompt, then laser, rocket, ice (or the save-up hint), then turret visibility.
        /// Build-style hints only set flags and return, leaving DrawHUD to render them each tick.
        /// Plain text hints go to slot 0 for 500 ticks at the end, and the tempText[0] == null
        /// tests let an earlier hint block later ones.
        /// </summary>
        private void displayOptionalTooltips()
        {
            string[] tempText = new string[1];
            // Only before any barrier or tower has been built, and only once per game.
            if (!firstBarrierBuilt && !tooltipBuildPlayed && !firstIceTowerBuilt && !firstRocketTowerBuilt && !firstLaserTowerBuilt)
            {
                drawBuildTooltip = true;
                drawBarrierTooltip = true;
                tempText = new string[4];
                tooltipBuildPlayed = true;
                return;
            }

            // The laser hint waits until round 10 and needs just one player holding at least
            // LASERCOST.
            if (tempText[0] == null && !firstLaserTowerBuilt && roundNum >= 10)
            {
                PlayerManager myPlayerManager =
                    (PlayerManager)Game.Services.GetService(
                    typeof(PlayerManager));

                bool canAfford = false;

                foreach (Player player in myPlayerManager.AllObjects)
                {
                    if (player.money >= player.LASERCOST)
                    {
                        canAfford = true;
                    }
                }

                if (canAfford && !tooltipLaserPlayed)
                {
                    tooltipLaserPlayed = true;
                    drawBuildTooltip = true;
                    drawLaserTooltip = true;
                    return;

                }
            }

            // Same affordability test against ROCKETCOST, without a round limit.
            if (tempText[0] == null && !firstRocketTowerBuilt)
            {
                PlayerManager myPlayerManager =
                    (PlayerManager)Game.Services.GetService(
                    typeof(PlayerManager));

                bool canAfford = false;

                foreach (Player player in myPlayerManager.AllObjects)
                {
                    if (player.money >= player.ROCKETCOST)
                    {
                        canAfford = true;
                    }
                }

                if (canAfford && !tooltipRocketPlayed)
                {
                    tooltipRocketPlayed = true;
                    drawBuildTooltip = true;
                    drawRocketTooltip = true;
                    return;
                }
            }

            if (tempText[0] == null && !firstIceTowerBuilt)
            {
                PlayerManager myPlayerManager =
                    (PlayerManager)Game.Services.GetService(
                    typeof(PlayerManager));

                bool canAfford = false;

                foreach (Player player in myPlayerManager.AllObjects)
                {
                    if (player.money >= player.ICECOST)
                    {
                        canAfford = true;
                    }
                }

                // When some player can afford ice, the build prompt appears once. Otherwise the
                // else branch below may show the save-up hint.
                if (canAfford)
                {
                    if (!tooltipIcePlayed)
                    {
                        // somebody can afford an ice turret
                        drawIceTooltip = true;
                        drawBuildTooltip = true;
                        tooltipIcePlayed = true;
                        return;
                    }
                }
                else if (roundNum > 3 && !tooltipIceSavePlayed)
                {
                    // Nobody can afford ice yet: after round 3 this one-time save-up text is
                    // queued instead of the build prompt.
                    tooltipIceSavePlayed = true;
                    tempText = new string[2];
                    tempText[0] = "Lizards moving too fast for ya?";
                    tempText[1] = "Save up $2000 for an Ice tower to slow them down";
                }
            }

            if (tempText[0] == null)
            {
                if (firstRocketTowerBuilt || firstIceTowerBuilt || firstLaserTowerBuilt)
                {
                    // Needs at least one tower built and nightfall enabled. The round-6 text sets
                    // the same played flag, so this hint shows once either way.
                    if (!tooltipTurretVisibilityPlayed && game.nightfallEnabled)
                    {
                        tempText = new string[2];
                        tempText[0] = "Turrets can only hit what they can see.";
                        tempText[1] = "Light their targets using flares at night.";
                        tooltipTurretVisibilityPlayed = true;
                    }
                }
            }

            if (tempText[0] != null)
            {
                TextManager txt = (TextManager)Game.Services.GetService(typeof(TextManager));
                txt.updateText(0, new Vector2(game.Width / 2, 550), tempText, Color.White, 500);
            }

        }

        /// <summary>
        /// Sets the same gunType on every player.
        /// </summary>
        private void givePlayersWeapon(int gunType)
        {
            PlayerManager players = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            foreach (Player player in players.AllObjects)
            {
                player.gunType = gunType;
            }
        }

        /// <summary>
        /// Each player receives the full amount; it is not split between them.
        /// </summary>
        private void givePlayersMoney(float amount)
        {
            PlayerManager players = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            foreach (Player player in players.AllObjects)
            {
                player.receiveMoney(amount);
            }
        }

        /// <summary>
        /// Replaces the barrier at exactly this position with a rocket tower owned by
        /// PlayerIndex.One. It returns after the first match, so at most one barrier is swapped,
        /// and it does nothing when no barrier sits there.
        /// </summary>
        private void giveFreeRocketTower(Vector2 position)
        {
            BarrierManager barriers = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));
            foreach (Barrier barrier in barriers.AllObjects)
            {
                if (barrier.position.Equals(position))
                {
                    barrier.destroyObject();

                    RocketTowerManager towers = (RocketTowerManager)Game.Services.GetService(typeof(RocketTowerManager));
                    towers.addTower(position, 0, PlayerIndex.One, false, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Same replacement as giveFreeRocketTower, using the laser tower manager.
        /// </summary>
        private void giveFreeLaserTower(Vector2 position)
        {
            BarrierManager barriers = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));
            foreach (Barrier barrier in barriers.AllObjects)
            {
                if (barrier.position.Equals(position))
                {
                    barrier.destroyObject();

                    LaserTowerManager towers = (LaserTowerManager)Game.Services.GetService(typeof(LaserTowerManager));
                    towers.addTower(position, 0, PlayerIndex.One, false, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Same replacement as giveFreeRocketTower, using the ice tower manager.
        /// </summary>
        private void giveFreeIceTower(Vector2 position)
        {
            BarrierManager barriers = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));
            foreach (Barrier barrier in barriers.AllObjects)
            {
                if (barrier.position.Equals(position))
                {
                    barrier.destroyObject();

                    IceTowerManager towers = (IceTowerManager)Game.Services.GetService(typeof(IceTowerManager));
                    towers.addTower(position, 0, PlayerIndex.One, false, false);
                    return;
                }
            }
        }

        /// <summary>
        /// Cuts the break to 301 rather than 0, so the remaining timed events still run in order:
        /// powerups at 300, warnings at 240 and the text fade at 100. Round 40 is excluded so its
        /// events at 2050 and 1600 are not jumped over, and a break already at 301 or below is left
        /// alone.
        /// </summary>
        public void SkipWait()
        {
            if (startCooldown > 301 && roundNum != 40)
            {
                startCooldown = 301;
            }
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Draws a translucent box (alpha 150) behind a block of lines. Its size is the widest
        /// line's width and the line height times the line count, each plus 3. The box is cut from
        /// the shared texture at (1100, 0), centred on position by its origin, and drawn at scale
        /// 0.5 to match drawText's half-size glyphs.
        /// </summary>
        private void drawBackground(string[] TextToDraw, Vector2 position)
        {
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(
                typeof(SpriteBatch));

            // get the text with the longest width
            Vector2 longestString = font.MeasureString(TextToDraw[0]);
            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 tempVec = font.MeasureString(TextToDraw[i]);
                if (tempVec.X > longestString.X)
                {
                    longestString = tempVec;
                }
            }

            // draw black background
            Rectangle blackBackgroundLine = new Rectangle(
                            1100,
                            0,
                            (int)longestString.X+3,
                            (int)longestString.Y * TextToDraw.Length+3);
            spriteBatch.Draw(texture, position,
                blackBackgroundLine,
                new Color(Color.White, 150), 0f,
                new Vector2(blackBackgroundLine.Width / 2, blackBackgroundLine.Height / 2),
                .5f, SpriteEffects.None, 1.0f);
        }

        /// <summary>
        /// Draws each line twice, a black copy one pixel down and right, then the coloured copy,
        /// both at full alpha. The block is centred vertically on position: with 3 lines and a
        /// spacing of 40, the first line starts 40 above it. With centerText each line is centred
        /// on its own width; otherwise all lines use the widest line's origin and share a left
        /// edge.
        /// </summary>
        private void drawText(string[] TextToDraw, Vector2 position, bool centerText, Color color)
        {
            SpriteBatch spriteBatch = (SpriteBatch)Game.Services.GetService(
                typeof(SpriteBatch));

            // Spacing comes from the first line's unscaled height, while glyphs are drawn at 0.5
            // scale.
            float fontSpacing = font.MeasureString(TextToDraw[0]).Y;

            // get the text with the longest width
            Vector2 longestString = font.MeasureString(TextToDraw[0]);
            for (int i = 0; i < TextToDraw.Length; i++)
            {
                Vector2 tempVec = font.MeasureString(TextToDraw[i]);
                if (tempVec.X > longestString.X)
                {
                    longestString = tempVec;
                }
            }

            // start at position
            Vector2 currentPosition = new Vector2(position.X, position.Y - ((TextToDraw.Length - 1) * fontSpacing / 2));

            // draw actual text
            for (int i = 0; i < TextToDraw.Length; i++)
            {
                if (centerText)
                {
                    longestString = font.MeasureString(TextToDraw[i]);
                }

                // draw background
                spriteBatch.DrawString(
                    font,
                    TextToDraw[i],
                    new Vector2(currentPosition.X + 1, currentPosition.Y + 1),
                    new Color(Color.Black.R, Color.Black.G, Color.Black.B, (byte)255), 0,
                    new Vector2(longestString.X / 2, longestString.Y / 2),
                    .5f,
                    SpriteEffects.None, 1.0f);

                // draw front
                spriteBatch.DrawString(
                    font,
                    TextToDraw[i],
                    new Vector2(currentPosition.X, currentPosition.Y),
                    new Color(color.R, color.G, color.B, (byte)255), 0,
                    new Vector2(longestString.X / 2, longestString.Y / 2),
                    .5f,
                    SpriteEffects.None, 1.0f);

                currentPosition = new Vector2(currentPosition.X, currentPosition.Y + fontSpacing);
            }
        }

        /// <summary>
        /// Left empty; this class draws only when DrawHUD is called.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Draws only during a break (startCooldown above 0) and not for rounds 0 or 40. The badge
        /// is at alpha 200, fading out over the last 100 ticks (alpha = startCooldown * 2, so 50
        /// left gives 100). It fades in over the first 100 ticks of a 2100-tick break (2050 left
        /// gives 100); round 1's 900-tick break skips the fade-in.
        /// </summary>
        public void DrawHUD(GameTime gameTime)
        {
            if (startCooldown == 0)
            {
                return;
            }

            if (roundNum != 0 && roundNum != 40)
            {
                // draw skip wait prompt
                DrawSkipWait();

                // round #
                var color = new Color(Color.White, 200);
                if (startCooldown <= 100)
                {
                    color = new Color(Color.White, (byte)(startCooldown * 2));
                }

                if (startCooldown >= defaultStartCooldown - 100)
                {
                    color = new Color(Color.White, (byte)((defaultStartCooldown - startCooldown) * 2));
                }
                Vector2 roundPosition = new Vector2(640, 90);

                // Badge from the 100x100 region at (900, 700), centred at (640, 100) by its (50,
                // 50) origin.
                spriteBatch.Draw(texture, new Vector2(640, 100), new Rectangle(900, 700, 100, 100), color, 0, new Vector2(50, 50), 1f, SpriteEffects.None, 0);

                float txtWid = font.MeasureString(RoundString).X;
                float txtHgt = font.MeasureString(RoundString).Y;

                Vector2 roundCenteringVec = new Vector2(txtWid / 2, txtHgt / 2);

                // Text alpha is scaled by 1.275, so the badge's 200 becomes roughly 255 and the
                // label stays brighter than the badge as both fade.
                Color txclr = new Color(color, (byte)(color.A * 1.275f));

                spriteBatch.DrawString(font, RoundString, new Vector2(roundPosition.X, roundPosition.Y), txclr, 0f, roundCenteringVec, .35f, SpriteEffects.None, 0f);
                spriteBatch.DrawInt32(font, roundNum, new Vector2(640, 110), txclr, false, true);

                // build tooltip
                if (drawBuildTooltip)
                {
                    DrawBuildTooltip();
                }

                // flare tooltip
                if (drawFlareTooltip)
                {
                    DrawFlareTooltip();
                }
            }
        }

        /// <summary>
        /// Source region of the shared texture for the button icon in the skip prompt.
        /// </summary>
        private static Rectangle RightBumperFrame = new Rectangle(900, 460, 44, 18);
        private void DrawSkipWait()
        {
            // Shown from 1800 ticks left (300 ticks into a full break) down to 300, the point
            // where SkipWait stops having an effect. In round 1's 900-tick break this is from 900
            // down to 300. The spaces in the message leave room for the RightBumperFrame icon
            // drawn 35 pixels left of centre.
            if (startCooldown >= 300 && roundNum != 0 && roundNum != 40 && startCooldown <= defaultStartCooldown-300)
            {
                // Skip Wait Prompt

                string[] tempText = new string[1];
                tempText[0] = "Press          to begin round...";

                //background
                drawBackground(tempText, new Vector2(game.Width / 2, 150));

                //text
                drawText(tempText, new Vector2(game.Width / 2, 150), true, Color.White);

                // button

                spriteBatch.Draw(
                        texture,
                        new Vector2(game.Width / 2 - 35, 150),
                        RightBumperFrame,
                        new Color(Color.White, 255),
                        0f,
                        new Vector2(RightBumperFrame.Width / 2, RightBumperFrame.Height / 2),
                        1f,
                        SpriteEffects.None, 1.0f);
            }
        }

        /// <summary>
        /// Although DrawHUD calls it, this changes state. Once the prompted building exists, it
        /// plays a sound, shows a short congratulation (or fades the text for the laser prompt) and
        /// clears its flags, so it is no longer called. Until then it rewrites slot 0 on every call
        /// with a 2100-tick duration, and it stops at 100 ticks left, the tick on which Update
        /// fades that slot. Barrier, ice, rocket and laser are checked in that order, and the first
        /// success returns.
        /// </summary>
        private void DrawBuildTooltip()
        {
            TextManager txt = (TextManager)Game.Services.GetService(typeof(TextManager));

            if (startCooldown > 100)
            {

                string[] tempText = new string[3];

                if (drawBarrierTooltip)
                {
                    BarrierManager barriers = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));
                    if (barriers.NumExistingObjects() > 0)
                    {
                        SoundHelper.PlaySound(game.soundUI[8], game.soundVolume, .75f, .5f, .5f);
                        tempText = new string[4];
                        tempText[0] = "Nice Job!";
                        tempText[1] = "When you build your fort up, try to";
                        tempText[2] = "create bottle-necks and funnel the enemies into mazes";
                        tempText[3] = "it will make them easier to take out";
                        txt.updateText(0, new Vector2(game.Width / 2, 550), tempText, Color.White, 500);

                        drawBarrierTooltip = false;
                        drawBuildTooltip = false;

                        return;
                    }
                }
                if (drawIceTooltip)
                {
                    IceTowerManager ice = (IceTowerManager)Game.Services.GetService(typeof(IceTowerManager));
                    if (ice.NumExistingObjects() > 0)
                    {
                        SoundHelper.PlaySound(game.soundUI[8], game.soundVolume, .75f, .5f, .5f);
                        tempText = new string[1];
                        tempText[0] = "Very Nice!";
                        txt.updateText(0, new Vector2(game.Width / 2, 550), tempText, Color.White, 500);

                        drawIceTooltip = false;
                        drawBuildTooltip = false;
                        return;
                    }
                }
                if (drawRocketTooltip)
                {
                    RocketTowerManager rockets = (RocketTowerManager)Game.Services.GetService(typeof(RocketTowerManager));
                    if (rockets.NumExistingObjects() > 0)
                    {
                        SoundHelper.PlaySound(game.soundUI[8], game.soundVolume, .75f, .5f, .5f);
                        tempText = new string[1];
                        tempText[0] = "Nice Rocket Turret!";
                        txt.updateText(0, new Vector2(game.Width / 2, 550), tempText, Color.White, 500);

                        drawRocketTooltip = false;
                        drawBuildTooltip = false;
                        return;
                    }
                }
                if (drawLaserTooltip)
                {
                    LaserTowerManager lasers = (LaserTowerManager)Game.Services.GetService(typeof(LaserTowerManager));
                    if (lasers.NumExistingObjects() > 0)
                    {
                        txt.fadeText(0);

                        drawLaserTooltip = false;
                        drawBuildTooltip = false;
                        return;
                    }
                }

                // Outside build mode the icon alternates on a 120-tick cycle: the region at (900,
                // 0) for 20 ticks, then the one at (900, 100) for 100.
                if (!game.someoneBuilding)
                {
                    if (startCooldown % 120 < 20)
                    {
                        Rectangle XButton =
                            new Rectangle(900,
                                                    0,
                                                    142, 120);

                        spriteBatch.Draw(texture, new Vector2(250, 550),
                            XButton,
                            new Color(Color.White, 200), 0f,
                            new Vector2(XButton.Width / 2, XButton.Height / 2),
                            1f, SpriteEffects.None, 1.0f);
                    }

                    if (startCooldown % 120 >= 20)
                    {
                        Rectangle YButton =
                            new Rectangle(900,
                                                    100,
                                                    142, 120);

                        spriteBatch.Draw(texture, new Vector2(250, 550),
                            YButton,
                            new Color(Color.White, 200), 0f,
                            new Vector2(YButton.Width / 2, YButton.Height / 2),
                            1f, SpriteEffects.None, 1.0f);
                    }

                    if (drawBarrierTooltip)
                    {
                        tempText[0] = "All clear";
                        tempText[1] = "Quick! Build some barriers before more come!";
                        tempText[2] = "HOLD left trigger down to enter build-mode";
                    }
                    else if (drawIceTooltip)
                    {
                        tempText[0] = "You can now afford an Ice Turret!";
                        tempText[1] = "Use these to slow the lizards' advance";
                        tempText[2] = "HOLD left trigger to enter build-mode";
                    }
                    else if (drawRocketTooltip)
                    {
                        tempText[0] = "You can now afford a Rocket Turret!";
                        tempText[1] = "Use these to take out multiple lizards at once";
                        tempText[2] = "HOLD left trigger to enter build-mode";
                    }
                    else if (drawLaserTooltip)
                    {
                        tempText[0] = "You can now afford a Laser Turret!";
                        tempText[1] = "Use these to take out multiple lizards at once";
                        tempText[2] = "HOLD left trigger to enter build-mode";
                    }
                }
                else
                {
                    // While someone is building, the text switches to placement instructions, with
                    // the last line naming the button for the prompted building.
                    tempText[0] = "Move the build tile around";
                    tempText[1] = "it will turn blue on spaces you can build on";
                    if (drawBarrierTooltip)
                    {
                        tempText[2] = "Press A to build a barrier on an open space";
                    }
                    else if (drawIceTooltip)
                    {
                        tempText[2] = "Press B to build an ice turret on an open space";
                    }
                    else if (drawRocketTooltip)
                    {
                        tempText[2] = "Press X to build a rocket turret on an open space";
                    }
                    else if (drawLaserTooltip)
                    {
                        tempText[2] = "Press Y to build a laser turret on an open space";
                    }
                }

                txt.updateText(0, new Vector2(game.Width / 2, 550), tempText, Color.White, defaultStartCooldown);
            }
        }

        /// <summary>
        /// Shown until 240 ticks before the round. It blinks between two 142x100 texture regions
        /// every 30 ticks at (250, 550), with the origin's y of 60 placing the anchor 10 pixels
        /// below each region's centre.
        /// </summary>
        private void DrawFlareTooltip()
        {
            if (startCooldown > 240)
            {
                if (startCooldown % 60 < 30)
                {
                    Rectangle Button =
                        new Rectangle(900,
                                                230,
                                                142,
                                                100);
                    spriteBatch.Draw(texture, new Vector2(250, 550),
                        Button,
                        new Color(Color.White, 200), 0f,
                        new Vector2(Button.Width / 2, 60),
                        1f, SpriteEffects.None, 1.0f);
                }

                if (startCooldown % 60 >= 30)
                {
                    Rectangle Button =
                        new Rectangle(900,
                                                330,
                                                142,
                                                100);
                    spriteBatch.Draw(texture, new Vector2(250, 550),
                        Button,
                        new Color(Color.White, 200), 0f,
                        new Vector2(Button.Width / 2, 60),
                        1f, SpriteEffects.None, 1.0f);
                }
            }
        }
        #endregion
    }
}
