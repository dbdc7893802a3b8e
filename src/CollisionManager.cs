/*
 * Resolves contact between enemies, players, weapons, structures, power-ups and lights once per
 * update, and applies the damage, movement corrections, rewards, particles and sounds that follow.
 * The constructor pulls the managers and effect systems it needs from the game's service
 * container. Update calls checkCollisions, which runs the pairwise checks in a fixed order, and
 * then counts down three sound cooldowns. Weapon checks pass damage to convertDamageToMoney before
 * applying it, so each reward is capped by the enemy's remaining life. That reward goes either to
 * the owning player or evenly to all enabled players. Hit and explosion sounds pass through
 * cooldown gates that allow at most one sound of each kind per fixed number of updates.
 */
#region using statements

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using SolnoVo.Core;

#endregion

namespace SolnoVo
{
    /// <summary>
    /// This class checks for collisions between objects.
    /// </summary>
    public class CollisionManager : GameComponent
    {
        /// <summary>
        /// These are shared game objects taken from the service container. The checks read and
        /// change them directly, so the order in checkCollisions decides what each later check
        /// sees, such as positions already reverted or enemies already killed.
        /// </summary>
        BulletManager bm;
        BombManager bombs;
        LaserManager lm;
        Bunker bunker;
        PlayerManager players;
        protected SimpleRumblePad rumblePad;
        EnemyOneManager enemies;
        ExplosionParticleSystem explosion;
        ExplosionSmokeParticleSystem smoke;
        BloodParticleSystem blood;
        BloodSplatterParticleSystem bloodSplatter;
        PowerupManager powerups;
        BarrierManager barriers;
        IceTowerManager iceTowers;
        RocketTowerManager rocketTowers;
        LaserTowerManager laserTowers;
        RocketManager rockets;
        LightEngine lightEngine;
        RoundManager roundManager;
        /// <summary>
        /// Typed game reference. It supplies gameType, the screen width used for panning, the sound
        /// banks, volume, the player enable flags and the nightfall switch.
        /// </summary>
        Game1 game;

        /// <summary>
        /// Number of updates left before another enemy-hit sound may play. playEnemyHit sets it to
        /// the default and Update counts it down to zero.
        /// </summary>
        int enemyHitSoundCooldown;
        int defaultEnemyHitSoundCooldown = 15;

        int explosionSoundCooldown;
        int defaultExplosionSoundCooldown = 15;

        /// <summary>
        /// Laser hits use a gate of 5 updates instead of 15, so they can sound three times as often
        /// as enemy hits or explosions.
        /// </summary>
        int laserSoundCooldown;
        int defaultLaserSoundCooldown = 5;

        /// <summary>
        /// Setup game data
        /// </summary>
        /// <param name="curGame"></param>
        public CollisionManager(Microsoft.Xna.Framework.Game curGame)
            : base(curGame)
        {
            // The cast throws if the game is not a Game1. Services are looked up only here, so
            // each must already be registered when this component is built; one that is missing is
            // stored as null and fails only when a check first uses it.
            game = (Game1)curGame;
            bm = (BulletManager)Game.Services.GetService(typeof(BulletManager));
            bombs = (BombManager)Game.Services.GetService(typeof(BombManager));
            lm = (LaserManager)Game.Services.GetService(typeof(LaserManager));
            bunker = (Bunker)Game.Services.GetService(typeof(Bunker));
            players = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            enemies = (EnemyOneManager)Game.Services.GetService(typeof(EnemyOneManager));
            rumblePad = (SimpleRumblePad)Game.Services.GetService(typeof(SimpleRumblePad));
            blood = (BloodParticleSystem)Game.Services.GetService(typeof(BloodParticleSystem));
            bloodSplatter = (BloodSplatterParticleSystem)Game.Services.GetService(typeof(BloodSplatterParticleSystem));
            powerups = (PowerupManager)Game.Services.GetService(typeof(PowerupManager));
            explosion = (ExplosionParticleSystem)Game.Services.GetService(typeof(ExplosionParticleSystem));
            smoke = (ExplosionSmokeParticleSystem)Game.Services.GetService(typeof(ExplosionSmokeParticleSystem));
            barriers = (BarrierManager)Game.Services.GetService(typeof(BarrierManager));
            iceTowers = (IceTowerManager)Game.Services.GetService(typeof(IceTowerManager));
            rocketTowers = (RocketTowerManager)Game.Services.GetService(typeof(RocketTowerManager));
            laserTowers = (LaserTowerManager)Game.Services.GetService(typeof(LaserTowerManager));
            rockets = (RocketManager)Game.Services.GetService(typeof(RocketManager));
            lightEngine = (LightEngine)Game.Services.GetService(typeof(LightEngine));
            roundManager = (RoundManager)Game.Services.GetService(typeof(RoundManager));
        }

        /// <summary>
        /// Initialize values of game data.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Game logic for checking collisions between objects.
        /// </summary>
        /// <param name="gameTime">Game time.</param>
        public override void Update(GameTime gameTime)
        {
            // Collisions are resolved before the cooldowns tick, so a sound started in this update
            // has its cooldown reduced by one before the update ends.
            checkCollisions();

            // Worked example for the 15-update default: a sound in update 1 leaves 14, updates 2
            // to 15 see a positive count and stay silent, and update 16 can play again. This gives
            // at most one enemy-hit sound per 15 updates.
            if (enemyHitSoundCooldown > 0)
            {
                enemyHitSoundCooldown--;
            }

            if (explosionSoundCooldown > 0)
            {
                explosionSoundCooldown--;
            }

            if (laserSoundCooldown > 0)
            {
                laserSoundCooldown--;
            }

            base.Update(gameTime);
        }


        #region Check Collision Functions

        /// <summary>
        /// Checks collisions between all objects and bullets.
        /// </summary>
        private void checkCollisions()
        {
            #region Enemy One
            // The bunker is only checked in Defense games, and this runs before the weapon checks,
            // so an enemy stopped at the bunker this frame can still be hit in the same frame.
            if (game.gameType == (int)GameType.Defense)
            {
                checkCollisionsBunkerEnemyOne();
            }

            // Bullets, bombs and lasers run before the player, barrier, rocket and light checks.
            // An enemy whose life drops to zero here is skipped by those later checks, since each
            // of them tests life > 0.
            checkCollisionsBulletEnemyOne();
            checkCollisionsBombEnemyOne();
            checkCollisionsLaserEnemyOne();
            checkCollisionsPlayerEnemyOne();
            // Player movement against structures is settled before power-up pickup, so pickup is
            // tested at the player's corrected position.
            checkCollisionsPlayerBarrier();
            checkCollisionsPlayerPowerup();

            checkCollisionsBarrierEnemyOne();

            checkCollisionsRocketEnemyOne();

            checkCollisionsLightsEnemyOne();
            #endregion
        }

        /// <summary>
        /// Checks collisions between enemies and the bunker.
        /// </summary>
        private void checkCollisionsBunkerEnemyOne()
        {
            // Enemies that are already attacking only refresh the bunker warning. Any other enemy
            // is moved back to its previous position, switched to attacking and given a 600-update
            // cooldown, so it stops at the bunker instead of overlapping it.
            foreach (EnemyOne creature in enemies.AllObjects)
            {
                if (creature.exists && creature.life > 0 && bunker.CheckCollision(creature.GetBounds()))
                {
                    bunker.SetWarning(20, creature.position);

                    if (!creature.isAttacking)
                    {
                        creature.position = creature.prevPosition;
                        creature.setCreatureAttacking();
                        creature.attackingCooldown = 600;
                    }
                }
            }
        }

        /// <summary>
        /// Checks collisions between bombs and enemies.
        /// </summary>
        private void checkCollisionsBombEnemyOne()
        {
            // Every live enemy a bomb touches gets blood particles and a hit sound. Damage and
            // reward are applied only while the bomb is not disabled.
            foreach (Bomb bomb in bombs.AllBullets)
            {
                if (bomb.exists && bomb.life > 0)
                {
                    foreach (EnemyOne creature in enemies.AllObjects)
                    {
                        // Bomb state is tested again for each enemy, so once the bomb no longer
                        // exists or has no life, the remaining enemies are left alone.
                        if (bomb.exists && bomb.life > 0 && creature.exists && creature.life > 0 && bomb.CheckCollision(creature.GetBounds()))
                        {
                            blood.AddParticles(creature.position);
                            float bloodSplatterAngle = Helper.RotateToFaceVelocity(Helper.NormalizeVector(bomb.position, creature.position));
                            bloodSplatter.AddParticles(creature.position, bloodSplatterAngle);

                            // Pan is the bomb's x position as a fraction of screen width. Volume
                            // falls linearly with the Manhattan distance to the owning player and
                            // reaches zero at 1280. For example, an owner 320 px away gives (1280
                            // - 320) / 1280 * 0.25 = 0.1875.
                            float bombPan = bomb.position.X / game.Width;
                            float distanceFromPlayer = System.Math.Abs(bomb.position.X - players.GetPlayer(bomb.playerOwner).position.X) + System.Math.Abs(bomb.position.Y - players.GetPlayer(bomb.playerOwner).position.Y);
                            float bombVolume = 0;

                            // At 1280 or farther the volume stays 0, but playEnemyHit still runs
                            // and can start its cooldown, which silences nearer hits for a while.
                            if (distanceFromPlayer < 1280f)
                            {
                                bombVolume = ((1280f - distanceFromPlayer) / 1280f) * .25f;
                            }

                            playEnemyHit(bombVolume, 0, bombPan);

                            if (!bomb.isDisabled)
                            {
                                // The reward is computed before the damage because it is capped at
                                // the enemy's life before the hit. For example, 1000 damage on an
                                // enemy with 250 life pays 250 / 100 * hitCurrency.
                                convertDamageToMoney(bomb.playerOwner, 1000, creature.life);
                                creature.damageCreature(1000);

                                // Remove the bullet.
                                bomb.disableCount = 0;
                            }

                            // The kill test follows damageCreature in the same pass, so the enemy
                            // dies in the same update its life reaches zero.
                            if (creature.life <= 0)
                            {
                                creature.killCreature();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks collisions between other players.
        /// </summary>
        private void checkCollisionsPlayerPlayer()
        {
            foreach (Player player in players.AllObjects)
            {
                if (player.exists && player.life > 0)
                {
                    foreach (Player otherPlayer in players.AllObjects)
                    {
                        if (player.exists && otherPlayer.exists && player.playerIndex != otherPlayer.playerIndex && player.CheckCollision(otherPlayer.GetBounds()))
                        {
                            player.revertPosition();
                            player.playerStuck();
                            otherPlayer.revertPosition();
                            otherPlayer.playerStuck();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks collisions between the player and enemies.
        /// </summary>
        private void checkCollisionsPlayerEnemyOne()
        {
            // Contact between players and enemies matters only in Survival. Defense returns early,
            // and the inner test repeats the Survival check, so any other game type does nothing.
            if (game.gameType == (int)GameType.Defense)
                return;

            // While contact lasts in Survival, each update sets the enemy to attack that player
            // again with a 16-update cooldown, so the attack keeps being renewed until they
            // separate.
            foreach (Player player in players.AllObjects)
            {
                if (player.exists && player.life > 0)
                {
                    foreach (EnemyOne creature in enemies.AllObjects)
                    {
                        if (game.gameType == (int)GameType.Survival && creature.exists && player.exists && creature.life > 0 && player.CheckCollision(creature.GetBounds()))
                        {
                            creature.setCreatureAttacking(player.playerIndex);
                            creature.attackingCooldown = 16;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks collisions between the player and power ups.
        /// </summary>
        private void checkCollisionsPlayerPowerup()
        {
            // Types are matched in an if-else chain, so each pickup applies at most one effect. A
            // type that matches nothing applies no effect but still plays the pickup sound and is
            // destroyed.
            foreach (Player player in players.AllObjects)
            {
                if (player.exists && player.life > 0)
                {
                    foreach (Powerup powerup in powerups.AllObjects)
                    {
                        if (powerup.exists && player.exists && powerup.life > 0 && powerup.CheckCollision(player.GetBounds()))
                        {
                            if (powerup.type == (int)PowerupType.Spreader)
                            {
                                player.setSpreaderPower();
                            }
                            else if (powerup.type == (int)PowerupType.Rockets)
                            {
                                player.setRocketPower();
                            }
                            else if (powerup.type == (int)PowerupType.Laser)
                            {
                                player.setLaserPower();
                            }
                            else if (powerup.type == (int)PowerupType.Shield)
                            {
                                // In Defense mode the shield goes to the shared bunker instead of
                                // the player who picked it up.
                                if (game.gameType == (int)GameType.Defense)
                                {
                                    bunker.setShieldPower();
                                }
                                else
                                {
                                    player.setShieldPower();
                                }
                            }
                            else if (powerup.type == (int)PowerupType.Money)
                            {
                                // The money pickup is a flat 500 and is not scaled by hitCurrency
                                // like combat rewards.
                                player.receiveMoney(500);
                            }
                            else if (powerup.type == (int)PowerupType.SlowMotion)
                            {
                                game.setSlowPower();
                            }
                            else if (powerup.type == (int)PowerupType.Bomb)
                            {
                                player.setBombPower();
                            }
                            else if (powerup.type == (int)PowerupType.HealthAid)
                            {
                                if (game.gameType == (int)GameType.Defense)
                                {
                                    // Healing is done by passing -100 as damage, to the bunker in
                                    // Defense and to the collecting player otherwise.
                                    bunker.damageBunker(-100.0f);
                                }
                                else
                                {
                                    player.damagePlayer(-100.0f);
                                }
                            }

                            // Slow motion plays UI sound 9 and every other type plays UI sound 8,
                            // both with the same fixed volume, pitch and pan.
                            if (powerup.type == (int)PowerupType.SlowMotion)
                            {
                                SoundHelper.PlaySound(game.soundUI[9], game.soundVolume, .75f, .5f, .5f);
                            }
                            else
                            {
                                SoundHelper.PlaySound(game.soundUI[8], game.soundVolume, .75f, .5f, .5f);
                            }

                            powerup.destroyObject();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks collisions between the enemies and barriers.
        /// </summary>
        private void checkCollisionsBarrierEnemyOne()
        {
            // Each live enemy is tested against barriers of any type, then rocket, ice and laser
            // towers. Within each kind, only the first structure that reacts is handled. Once a
            // boss attacks a structure, the remaining kinds are skipped for that enemy in this
            // update.
            foreach (EnemyOne creature in enemies.AllObjects)
            {
                // This flag is set only by a boss attack, so ordinary enemies always go through
                // all four structure kinds.
                bool structureAttacked = false;

                if (creature.exists && creature.life > 0)
                {
                    // A point five steps ahead lets an ordinary enemy react before it enters a
                    // barrier, not only once it is already inside.
                    Vector2 prospectivePosition = creature.peekPositionAhead(5);

                    // Check to see if creature crossed a barrier point.
                    foreach (Barrier barrier in barriers.AllObjects)
                    {
                        if (creature.exists && barrier.life > 0 && barrier.exists && creature.life > 0 && !barrier.inIgnoreList(creature.Index))
                        {
                            // Ordinary enemies react when their current or look-ahead point lies
                            // inside the bounds. Bosses skip those point tests and react only when
                            // their own bounds collide. Every other case moves on to the next
                            // barrier.
                            if(!creature.isBossEnemy && barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                            {
                                // Do nothing.
                            }
                            else if (!creature.isBossEnemy && barrier.GetBounds().Contains((int)prospectivePosition.X, (int)prospectivePosition.Y))
                            {
                                // Do nothing.
                            }
                            else if (!creature.isBossEnemy || !creature.CheckCollision(barrier.GetBounds()))
                            {
                                continue;
                            }

                            // Immediate move-out functionality to stop barriers from being clipped into.
                            if (barrier.ticksSinceSpawn < 30)
                            {
                                // For its first 30 ticks a new structure puts touching enemies on
                                // its ignore list instead of blocking them, so an enemy caught
                                // where it was placed can walk out. The loop goes on without a
                                // break, and later updates skip that enemy for this structure.
                                barrier.addToIgnoreList(creature.Index);
                            }
                            else
                            {
                                // In survival, attack players standing inside the barrier
                                if (game.gameType == (int)GameType.Survival && barrier.type == (int)BarrierType.Spikes && !creature.isBossEnemy && barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                                {
                                    // An ordinary enemy standing inside a spike barrier in
                                    // Survival targets any live player inside the same barrier.
                                    // With several such players, each match overwrites the target,
                                    // so the last one in the list wins.
                                    foreach (Player player in players.AllObjects)
                                    {
                                        if (player.exists && player.life > 0 && barrier.GetBounds().Contains((int)player.position.X, (int)player.position.Y))
                                        {
                                            creature.revertPosition();
                                            creature.setCreatureAttacking(player.playerIndex);
                                            creature.attackingCooldown = 16;
                                        }
                                    }
                                }

                                // Ordinary enemies are pushed back out if they are inside and then
                                // plan a new path. Bosses instead target the structure and wear it
                                // down by 0.5 life per update, so a structure with 50 life lasts
                                // 100 such updates.
                                if (!creature.isBossEnemy)
                                {
                                    if (barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                                    {
                                        creature.revertPosition();
                                    }

                                    creature.generatePath(true);
                                }
                                else
                                {
                                    creature.setCreatureAttacking(barrier.position);
                                    creature.attackingCooldown = 16;
                                    barrier.life -= .5f;
                                    structureAttacked = true;
                                }

                                // Only the first reacting barrier is handled for each enemy per
                                // update.
                                break;
                            }
                        }
                    }

                    if (!structureAttacked)
                    {
                        // Check to see if creature crossed a barrier point.
                        foreach (RocketTower barrier in rocketTowers.AllObjects)
                        {
                            // Towers are chosen by exists and the ignore list, without a life
                            // test. The same point tests, 30-tick grace period and boss attack
                            // rules as for barriers follow.
                            if (creature.exists && barrier.exists && creature.life > 0 && !barrier.inIgnoreList(creature.Index))
                            {
                                if (!creature.isBossEnemy && barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                                {
                                    // Do nothing.
                                }
                                else if (!creature.isBossEnemy && barrier.GetBounds().Contains((int)prospectivePosition.X, (int)prospectivePosition.Y))
                                {
                                    // Do nothing.
                                }
                                else if (!creature.isBossEnemy || !creature.CheckCollision(barrier.GetBounds()))
                                {
                                    continue;
                                }

                                // Immediate move-out functionality to stop barriers from being clipped into.
                                if (barrier.ticksSinceSpawn < 30)
                                {
                                    barrier.addToIgnoreList(creature.Index);
                                }
                                else
                                {
                                    if (!creature.isBossEnemy)
                                    {
                                        if (barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                                        {
                                            creature.revertPosition();
                                        }

                                        // Generating a new path here steers the ordinary enemy
                                        // around the tower instead of through it.
                                        creature.generatePath(true);
                                    }
                                    else
                                    {
                                        creature.setCreatureAttacking(barrier.position);
                                        creature.attackingCooldown = 16;
                                        barrier.life -= .5f;
                                        structureAttacked = true;
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    // Ice towers come after rocket towers, so a boss attacking a rocket tower
                    // leaves ice and laser towers alone in this update.
                    if (!structureAttacked)
                    {
                        // Check to see if creature crossed a barrier point.
                        foreach (IceTower barrier in iceTowers.AllObjects)
                        {
                            if (creature.exists && barrier.exists && creature.life > 0 && !barrier.inIgnoreList(creature.Index))
                            {
                                if (!creature.isBossEnemy && barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                                {
                                    // Do nothing.
                                }
                                else if (!creature.isBossEnemy && barrier.GetBounds().Contains((int)prospectivePosition.X, (int)prospectivePosition.Y))
                                {
                                    // Do nothing.
                                }
                                else if (!creature.isBossEnemy || !creature.CheckCollision(barrier.GetBounds()))
                                {
                                    continue;
                                }

                                // Immediate move-out functionality to stop barriers from being clipped into.
                                if (barrier.ticksSinceSpawn < 30)
                                {
                                    barrier.addToIgnoreList(creature.Index);
                                }
                                else
                                {
                                    if (!creature.isBossEnemy)
                                    {
                                        if (barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                                        {
                                            creature.revertPosition();
                                        }

                                        creature.generatePath(true);
                                    }
                                    else
                                    {
                                        creature.setCreatureAttacking(barrier.position);
                                        creature.attackingCooldown = 16;
                                        barrier.life -= .5f;
                                        structureAttacked = true;
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    // Laser towers are the last kind checked, and only if no boss attack has
                    // happened yet in this update.
                    if (!structureAttacked)
                    {
                        // Check to see if creature crossed a barrier point.
                        foreach (LaserTower barrier in laserTowers.AllObjects)
                        {
                            if (creature.exists && barrier.exists && creature.life > 0 && !barrier.inIgnoreList(creature.Index))
                            {
                                if (!creature.isBossEnemy && barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                                {
                                    // Do nothing.
                                }
                                else if (!creature.isBossEnemy && barrier.GetBounds().Contains((int)prospectivePosition.X, (int)prospectivePosition.Y))
                                {
                                    // Do nothing.
                                }
                                else if (!creature.isBossEnemy || !creature.CheckCollision(barrier.GetBounds()))
                                {
                                    continue;
                                }

                                // Immediate move-out functionality to stop barriers from being clipped into.
                                if (barrier.ticksSinceSpawn < 30)
                                {
                                    barrier.addToIgnoreList(creature.Index);
                                }
                                else
                                {
                                    if (!creature.isBossEnemy)
                                    {
                                        if (barrier.GetBounds().Contains((int)creature.position.X, (int)creature.position.Y))
                                        {
                                            creature.revertPosition();
                                        }

                                        creature.generatePath(true);
                                    }
                                    else
                                    {
                                        creature.setCreatureAttacking(barrier.position);
                                        creature.attackingCooldown = 16;
                                        barrier.life -= .5f;
                                        structureAttacked = true;
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks collisions between the player and the bunker.
        /// </summary>
        private void checkCollisionsPlayerBunker()
        {
            foreach (Player player in players.AllObjects)
            {
                if (player.exists && bunker.CheckCollision(player.GetBounds()))
                {
                    player.revertPosition();
                }
            }
        }

        /// <summary>
        /// Checks collisions between the player and barriers.
        /// </summary>
        private void checkCollisionsPlayerBarrier()
        {
            // Tries the smallest correction first so players slide along walls. First only the X
            // move is undone; if still blocked, X is restored and only the Y move is undone; if
            // that still collides, the whole move is undone.
            foreach (Player player in players.AllObjects)
            {
                if (player.exists && player.life > 0)
                {
                    if (collisionFoundPlayerBarrier(player))
                    {
                        player.revertXPosition(true);

                        if (collisionFoundPlayerBarrier(player))
                        {
                            // undoRevert brings back the X move before Y alone is tried, so the
                            // two single-axis attempts stay independent.
                            player.undoRevert();
                            player.revertYPosition(true);

                            if (collisionFoundPlayerBarrier(player))
                            {
                                player.revertPosition(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cycles through barriers to find a collision with player.
        /// </summary>
        private bool collisionFoundPlayerBarrier(Player curPlayer)
        {
            // Only Wood barriers block players, so players can walk through other barrier types
            // such as spikes, while every existing tower blocks them. The search returns on the
            // first hit.
            foreach (Barrier barrier in barriers.AllObjects)
            {
                if (barrier.exists && curPlayer.exists && barrier.type == (int)BarrierType.Wood && barrier.CheckCollision(curPlayer.GetBounds()))
                {
                    return true;
                }
            }

            foreach (IceTower barrier in iceTowers.AllObjects)
            {
                if (barrier.exists && curPlayer.exists && barrier.CheckCollision(curPlayer.GetBounds()))
                {
                    return true;
                }
            }

            foreach (RocketTower barrier in rocketTowers.AllObjects)
            {
                if (barrier.exists && curPlayer.exists && barrier.CheckCollision(curPlayer.GetBounds()))
                {
                    return true;
                }
            }

            foreach (LaserTower barrier in laserTowers.AllObjects)
            {
                if (barrier.exists && curPlayer.exists && barrier.CheckCollision(curPlayer.GetBounds()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks collisions between bullets and enemies.
        /// </summary>
        private void checkCollisionsBulletEnemyOne()
        {
            // A cheap bounds test filters enemies first, and GetBoundsExpensive then confirms the
            // hit at the bullet's point.
            foreach (BulletBasic bullet in bm.AllBullets)
            {
                if (bullet.exists)
                {
                    bool playSound = false;

                    foreach (EnemyOne creature in enemies.AllObjects)
                    {
                        if (bullet.exists && creature.life > 0 && creature.exists && creature.GetBounds().Contains((int)bullet.position.X, (int)bullet.position.Y))
                        {
                            if (creature.GetBoundsExpensive().Contains((int)bullet.position.X, (int)bullet.position.Y))
                            {
                                bool collisionOccurred = false;

                                // Normal shots deal 100 times the multiplier and vanish after one
                                // hit. Charged shots deal 125 times it, pass through, and do
                                // nothing while disabled. For example, a multiplier of 1.5 gives
                                // 150 or 187 damage after the int cast, while the reward uses the
                                // unrounded 187.5.
                                if (!bullet.chargedShot)
                                {
                                    convertDamageToMoney(bullet.playerOwner, 100f * bullet.damageMultiplier, creature.life);
                                    creature.damageCreature((int)(100f * bullet.damageMultiplier));
                                    collisionOccurred = true;
                                    playSound = true;
                                }
                                else if (!bullet.isDisabled)
                                {
                                    convertDamageToMoney(bullet.playerOwner, 125f * bullet.damageMultiplier, creature.life);
                                    creature.damageCreature((int)(125f * bullet.damageMultiplier));
                                    collisionOccurred = true;
                                    playSound = true;
                                }

                                if (collisionOccurred)
                                {
                                    // Blood appears at the bullet's lead point, and the splatter
                                    // follows the bullet's rotation.
                                    blood.AddParticles(bullet.getLeadPoint());
                                    bloodSplatter.AddParticles(bullet.getLeadPoint(), bullet.spriteRotation);

                                    float bulletPan = bullet.position.X / game.Width;
                                    float distanceFromPlayer = System.Math.Abs(bullet.position.X - players.GetPlayer(bullet.playerOwner).position.X) + System.Math.Abs(bullet.position.Y - players.GetPlayer(bullet.playerOwner).position.Y);
                                    float bulletVolume = 0;

                                    if (distanceFromPlayer < 1280f)
                                    {
                                        bulletVolume = ((1280f - distanceFromPlayer) / 1280f) * .25f;
                                    }

                                    playEnemyHit(bulletVolume, 0, bulletPan);
                                }

                                if (creature.life <= 0)
                                {
                                    creature.killCreature();
                                }

                                // Setting exists to false makes the bullet.exists test skip every
                                // later enemy, so a normal shot damages exactly one enemy.
                                if (!bullet.chargedShot)
                                {
                                    bullet.exists = false;
                                }
                            }
                        }
                    }

                    // disableCount changes only after the enemy loop, so within one update a
                    // charged shot can hit every enemy it overlaps before the count is set to 5.
                    if (playSound && bullet.chargedShot)
                    {
                        bullet.disableCount = 5;
                    }
                }
            }
        }

        /// <summary>
        /// Checks collisions between lasers and enemies.
        /// </summary>
        private void checkCollisionsLaserEnemyOne()
        {
            // Type 0 lasers kill outright and pay for the enemy's full remaining life. Other types
            // deal 150 times the multiplier while not disabled, and set disableCount to 10 after
            // the enemy loop if anything was hit.
            foreach (Laser laser in lm.AllObjects)
            {
                if (laser.exists)
                {
                    bool playSound = false;

                    foreach (EnemyOne creature in enemies.AllObjects)
                    {
                        if (laser.exists && creature.life > 0 && creature.exists && laser.CheckCollision(creature.GetBounds()))
                        {
                            bool collisionOccurred = false;

                            if (laser.type  == 0)
                            {
                                // Passing life as both damage and cap pays exactly the remaining
                                // life. For example, 80 life pays 0.8 times hitCurrency.
                                convertDamageToMoney(laser.playerOwner, creature.life, creature.life);
                                creature.killCreature();
                                // A type 0 hit does not set playSound, so the laser's disableCount
                                // stays at 0 instead of being set to 10 after the loop.
                                laser.disableCount = 0;
                                collisionOccurred = true;
                            }
                            else if (!laser.isDisabled)
                            {
                                convertDamageToMoney(laser.playerOwner, 150f * laser.damageMultiplier, creature.life);
                                creature.damageCreature((int)(150f * laser.damageMultiplier));
                                if (creature.life <= 0)
                                {
                                    creature.killCreature();
                                }
                                playSound = true;
                                collisionOccurred = true;
                            }

                            if (collisionOccurred)
                            {
                                blood.AddParticles(creature.position);
                                bloodSplatter.AddParticles(creature.position, laser.spriteRotation);

                                float laserPan = laser.position.X / game.Width;
                                float distanceFromPlayer = System.Math.Abs(laser.position.X - players.GetPlayer(laser.playerOwner).position.X) + System.Math.Abs(laser.position.Y - players.GetPlayer(laser.playerOwner).position.Y);
                                float laserVolume = 0;

                                if (distanceFromPlayer < 1280f)
                                {
                                    laserVolume = ((1280f - distanceFromPlayer) / 1280f) * .25f;
                                }

                                // Laser hits use their own sound gate, separate from the gate
                                // shared by bullets and bombs.
                                playLaserHit(laserVolume, 0, laserPan);
                            }
                        }
                    }

                    if (playSound)
                    {
                        laser.disableCount = 10;
                    }
                }
            }
        }

        /// <summary>
        /// Checks collisions between rockets and enemies.
        /// </summary>
        private void checkCollisionsRocketEnemyOne()
        {
            // Rockets not owned by a player explode wherever they are once distanceTraveled passes
            // 80. Player rockets, and non-player rockets below that distance, explode on the first
            // enemy confirmed by both bounds tests.
            foreach (Rocket rocket in rockets.AllBullets)
            {
                if (rocket.exists)
                {
                    // If the rocket collides with a wall
                    if (rocket.exists && !rocket.isPlayerOwned && rocket.distanceTraveled > 80)
                    {
                        Vector2 rocketPosition = rocket.position;

                        explosion.AddParticlesResized(rocketPosition, rocket.rangeMultiplier);
                        smoke.AddParticlesResized(rocketPosition, rocket.rangeMultiplier * 1.5f);

                        float rocketPan = rocket.position.X / game.Width;
                        playExplosion(.15f, 0, rocketPan);

                        // The blast square is 100 times rangeMultiplier on each side, centred on
                        // the rocket. For example, rangeMultiplier 1.5 at (400, 300) gives a 150
                        // by 150 rectangle with its corner at (325, 225).
                        Rectangle deathRectangle = new Rectangle(
                            (int)(rocketPosition.X - (50f * rocket.rangeMultiplier)), (int)(rocketPosition.Y - (50f * rocket.rangeMultiplier)),
                            (int)(100f * rocket.rangeMultiplier), (int)(100f * rocket.rangeMultiplier));

                        // At most 5 enemies in the square take 75 times damageMult each. When
                        // isReserved is set, the reward is split among enabled players instead of
                        // going to the owner.
                        killMultipleEnemies(deathRectangle, rocket.playerOwner, rocket.isReserved, rocket.damageMult, 5);

                        rocket.destroyObject();
                    }
                    // If the rocket collides with an enemy
                    else
                    {
                        foreach (EnemyOne creature in enemies.AllObjects)
                        {
                            if (rocket.exists && creature.life > 0 && creature.exists && creature.GetBounds().Contains((int)rocket.position.X, (int)rocket.position.Y))
                            {
                                if (creature.GetBoundsExpensive().Contains((int)rocket.position.X, (int)rocket.position.Y))
                                {                                    
                                    Vector2 rocketPosition = rocket.position;

                                    explosion.AddParticlesResized(rocketPosition, rocket.rangeMultiplier);
                                    smoke.AddParticlesResized(rocketPosition, rocket.rangeMultiplier * 1.5f);

                                    float rocketPan = rocket.position.X / game.Width;
                                    playExplosion(.15f, 0, rocketPan);

                                    Rectangle deathRectangle = new Rectangle(
                                        (int)(rocketPosition.X - (50f * rocket.rangeMultiplier)), (int)(rocketPosition.Y - (50f * rocket.rangeMultiplier)),
                                        (int)(100f * rocket.rangeMultiplier), (int)(100f * rocket.rangeMultiplier));

                                    killMultipleEnemies(deathRectangle, rocket.playerOwner, rocket.isReserved, rocket.damageMult, 5);

                                    rocket.destroyObject();

                                    // The break stops the enemy loop once this rocket has
                                    // exploded, so one rocket makes one blast.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when nightfall is enabled. Any live light whose red channel is above 100
        /// reveals the enemies it touches, and visibility is set again on every update while they
        /// touch.
        /// </summary>
        private void checkCollisionsLightsEnemyOne()
        {
            if (!game.nightfallEnabled)
                return;

            foreach (LightSource light in lightEngine.AllObjects)
            {
                if (light.exists && light.life > 0)
                {
                    foreach (EnemyOne creature in enemies.AllObjects)
                    {
                        if (creature.exists && creature.life > 0 && light.exists && light.spriteColor.R > 100 && light.CheckCollision(creature))
                        {
                            creature.setVisible();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// hitCount starts at 1 and rises after each hit, and the method returns once it passes
        /// maxHit. With maxHit 5, the fifth hit raises it to 6, so at most the first five
        /// overlapping enemies in list order are damaged.
        /// </summary>
        private void killMultipleEnemies(Rectangle deathRectangle, PlayerIndex curPlayer, bool isReserved, float damageMult, int maxHit)
        {
            int hitCount = 1;

            foreach (EnemyOne creature in enemies.AllObjects)
            {
                if (creature.life > 0 && creature.exists && deathRectangle.Intersects(creature.GetBounds()))
                {
                    if (isReserved)
                    {
                        // This overload without a player splits the reward evenly across enabled
                        // players.
                        convertDamageToMoney(75f * damageMult, creature.life);
                    }
                    else
                    {
                        convertDamageToMoney(curPlayer, 75f * damageMult, creature.life);
                    }

                    creature.damageCreature((int)(75f * damageMult));
                    if (creature.life <= 0)
                    {
                        creature.killCreature();
                    }

                    hitCount++;

                    if (hitCount > maxHit)
                    {
                        return;
                    }
                }
            }
        }

        #endregion

        #region Sounds

        /// <summary>
        /// Calls during the cooldown are dropped, not queued, and a played sound resets the gate to
        /// 15 updates. Volume, pitch and pan are clamped from above only, at 1.
        /// </summary>
        private void playEnemyHit(float volume, float pitch, float pan)
        {
            if (enemyHitSoundCooldown > 0)
                return;

            enemyHitSoundCooldown = defaultEnemyHitSoundCooldown;

            if (pan > 1)
                pan = 1;
            if (volume > 1)
                volume = 1;
            if (pitch > 1)
                pitch = 1;

            int soundIndex;
            // A draw above .5 picks an index from 0 to 6 after truncation, one above .1 picks from
            // 15 to 16, and anything else picks from 17 to 24. The added .99 lets the int cast
            // reach the top index.
            float randomDeath = Helper.RandomBetween(0, 1.0f);

            if (randomDeath > .5f)
            {
                soundIndex = (int)Helper.RandomBetween(0, 6 + .99f);
            }
            else if (randomDeath > .1f)
            {
                soundIndex = (int)Helper.RandomBetween(15, 16 + .99f);
            }
            else
            {
                soundIndex = (int)Helper.RandomBetween(17, 24 + .99f);
            }

            SoundHelper.PlaySound(game.soundEngine[soundIndex], game.soundVolume, volume, pitch, pan);
        }

        private void playExplosion(float volume, float pitch, float pan)
        {
            if (explosionSoundCooldown > 0)
                return;

            explosionSoundCooldown = defaultExplosionSoundCooldown;

            if (pan > 1)
                pan = 1;
            if (volume > 1)
                volume = 1;
            if (pitch > 1)
                pitch = 1;

            // Explosion sounds take an index from 10 to 13, gated for 15 updates.
            int soundIndex = (int)Helper.RandomBetween(10, 13 + .99f);
            SoundHelper.PlaySound(game.soundEngine[soundIndex], game.soundVolume, volume, pitch, pan);
        }

        private void playLaserHit(float volume, float pitch, float pan)
        {
            if (laserSoundCooldown > 0)
                return;

            laserSoundCooldown = defaultLaserSoundCooldown;

            if (pan > 1)
                pan = 1;
            if (volume > 1)
                volume = 1;
            if (pitch > 1)
                pitch = 1;

            // Laser hit sounds take an index from 28 to 32, gated for 5 updates.
            int soundIndex = (int)Helper.RandomBetween(28, 32 + .99f);
            SoundHelper.PlaySound(game.soundEngine[soundIndex], game.soundVolume, volume, pitch, pan);
        }

        #endregion

        #region Money Functions

        /// <summary>
        /// Caps damage at the enemy's remaining life, then pays hitCurrency per 100 damage. For
        /// example, 150 damage on 120 life pays 1.2 times hitCurrency to the given player.
        /// </summary>
        private void convertDamageToMoney(PlayerIndex playerToAward, float damage, float maxDamage)
        {
            float damageTRUE = damage;
            if (maxDamage < damage)
            {
                damageTRUE = maxDamage;
            }

            givePlayerMoney(playerToAward, (damageTRUE / 100f) * roundManager.hitCurrency);
        }

        /// <summary>
        /// Looks up the player by index and credits the amount.
        /// </summary>
        private void givePlayerMoney(PlayerIndex playerToAward, float amountToGive)
        {
            players.GetPlayer(playerToAward).receiveMoney(amountToGive);
        }

        /// <summary>
        /// Uses the same cap and rate as the per-player overload, but spreads the result over all
        /// enabled players.
        /// </summary>
        private void convertDamageToMoney(float damage, float maxDamage)
        {
            float damageTRUE = damage;
            if (maxDamage < damage)
            {
                damageTRUE = maxDamage;
            }

            evenlyDistributeMoney((damageTRUE / 100f) * roundManager.hitCurrency);
        }

        private void evenlyDistributeMoney(float amountToGive)
        {
            // Counts enabled flags, not live players, so every enabled player gets a share
            // whatever their state. With none enabled nothing is paid, which avoids dividing by
            // zero; with three enabled, 30 becomes 10 each.
            int playersThatExist = 0;
            if (game.player1Enabled)
                playersThatExist++;
            if (game.player2Enabled)
                playersThatExist++;
            if (game.player3Enabled)
                playersThatExist++;
            if (game.player4Enabled)
                playersThatExist++;

            if (playersThatExist == 0)
                return;

            amountToGive = amountToGive / playersThatExist;

            if (game.player1Enabled)
            {
                givePlayerMoney(PlayerIndex.One, amountToGive);
            }
            if (game.player2Enabled)
            {
                givePlayerMoney(PlayerIndex.Two, amountToGive);
            }
            if (game.player3Enabled)
            {
                givePlayerMoney(PlayerIndex.Three, amountToGive);
            }
            if (game.player4Enabled)
            {
                givePlayerMoney(PlayerIndex.Four, amountToGive);
            }
        }

        #endregion
    }
}
