/*
 * Runs one pooled enemy: it is built once, brought back to life by ReInit, and then driven each
 * tick by Update, which does nothing until ReInit has run. Update hands off to UpdateDefense or
 * UpdateSurvival, depending on the game type. Each of these counts down cooldowns, applies attack
 * hits and freeze or slow effects, asks for paths, advances the animation, moves the enemy and
 * fades its corpse. Paths come from a shared pool of PathFinder objects held by the
 * PathFinderManager service. A search that cannot finish at once locks its finder and sets
 * pathfindingInProgress, and generatePath then continues that search on later calls. A finished
 * path is copied into myPath, and its waypoints are used from the last filled slot backwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SolnoVo.Core;

namespace SolnoVo
{
    public class EnemyOne : Sprite
    {
        /// <summary>
        /// Node budget for a full non-forced search; forced searches use 80 instead.
        /// </summary>
        private static int MAX_SEARCH_NODES = 20;

        //Default values
        protected System.Random random;
        /// <summary>
        /// Points from the enemy toward the centre of curTargetTile. MoveEnemy normalizes it before
        /// stepping, so there only its direction counts and speed sets the step length.
        /// </summary>
        protected Vector2 velocity;
        /// <summary>
        /// Current step length per tick, changed by freeze and slow effects. initialSpeed is the
        /// base that unFreezeCreature puts back.
        /// </summary>
        private float speed = 2;
        private float initialSpeed = 2;
        /// <summary>
        /// Set from the level by setLevelRelatedVariables: level times 100 for normal enemies, or
        /// startingLife / 2 + 400 for a boss, so level 4 gives 400 or 600.
        /// </summary>
        public float life = 100;
        public float startingLife;
        /// <summary>
        /// Set only by freezeCreature once freezeCount has reached 400, and cleared by
        /// unFreezeCreature.
        /// </summary>
        public bool isFrozen;
        /// <summary>
        /// Grows by 10 for each freezeCreature call until it reaches 400, and drops by 1 each tick.
        /// It sets both the slowdown and how often ice smoke is spawned.
        /// </summary>
        protected float freezeCount;
        private int index;
        /// <summary>
        /// Counted down by 1 each tick while attacking; the attack ends only on the tick it lands
        /// exactly on 0.
        /// </summary>
        public float attackingCooldown;
        public bool attackPosition;
        public bool isDead = true;
        public bool isAttacking;
        public Vector2 prevPosition;
        public bool isBossEnemy;
        /// <summary>
        /// Ticks left before a Survival boss aims again at its target player's tile.
        /// </summary>
        private int bossPathfindingCooldown;
        public float Radius;
        public bool exists;
        private bool initialized;
        /// <summary>
        /// Countdown in ticks that setVisible sets to 10 and Update lowers. While nightfall is on,
        /// isVisible is true only while it is above zero.
        /// </summary>
        public int visible;
        /// <summary>
        /// Ticks left before the next animation frame. It is refilled from
        /// defaultAnimationCooldown, which setAnimationCooldown derives from speed.
        /// </summary>
        protected int frameCooldown = 1;
        protected int defaultAnimationCooldown = 1;
        protected bool animationRepeatEnabled = true;
        /// <summary>
        /// Set to 240 by killCreature; the corpse fades over the last 60 ticks and stops existing
        /// at 0.
        /// </summary>
        protected int deathCooldown;
        /// <summary>
        /// Ticks the healthbar stays shown; damageCreature sets it to 60.
        /// </summary>
        protected int healthbarDisplayDuration;

        protected Game1 game;
        protected Microsoft.Xna.Framework.PlayerIndex targetPlayer;

        /// <summary>
        /// Picks a frame range in setCurrentFrame. curFrameInAnimation is the offset into that
        /// range, and getFrame wraps it or holds it.
        /// </summary>
        protected int curAnimation;
        protected int curFrameInAnimation;

        protected Vector2 barrierPosition = Vector2.Zero;

        //Grid / Tile-
        protected MapLocation curTargetTile;
        protected Map map;

        public bool attackingBarrier;

        /// <summary>
        /// Set to 500 after each search. While it and pathfinderCooldownFast are both above zero,
        /// non-forced searches are skipped.
        /// </summary>
        protected int pathfinderCooldown;
        /// <summary>
        /// Blocks forced searches for 30 ticks after a forced search or an unStick.
        /// </summary>
        protected int overridePathfinderCooldown;
        /// <summary>
        /// Set to 30 after each search. Once it reaches 0 while pathfinderCooldown is still
        /// running, a non-forced call does a quick 80-node search instead of a full one.
        /// </summary>
        protected int pathfinderCooldownFast;
        /// <summary>
        /// Index into pathFinderManager.pathFinders of the finder this enemy is using; -1 means
        /// none.
        /// </summary>
        protected int curPathFinderIndex = -1;
        /// <summary>
        /// True while a locked finder is still working on a search for this enemy, so generatePath
        /// keeps calling ContinueFindPath.
        /// </summary>
        protected bool pathfindingInProgress;

        /// <summary>
        /// Starts true. A stuck enemy does not move or advance its animation. If it also does not
        /// exist, it is waiting for a path before it appears.
        /// </summary>
        public bool isStuck = true;

        protected int trailCooldown;

        /// <summary>
        /// Healthbar slot from HealthbarManager, -1 until the first ReInit. The slot is kept across
        /// later reuses.
        /// </summary>
        protected int healthbarIndex = -1;

        /// <summary>
        /// World position the path leads to. In Survival it is replaced by the closest player's
        /// position at each search and while attacking.
        /// </summary>
        protected Vector2 destinationTarget;

        /// <summary>
        /// Always maxPathSize long, with PathFinder.VectorEmpty as the sentinel. Waypoints fill the
        /// slots before the first sentinel, and each waypoint's X and Y hold a tile column and row.
        /// </summary>
        private List<Vector2> myPath = new List<Vector2>();

        /// <summary>
        /// The rotation before the last turn, put back by revertPosition together with
        /// prevPosition.
        /// </summary>
        private float prevRotation;
        /// <summary>
        /// One-shot facing override for the next MoveEnemy call; 0 means face the movement
        /// direction, so a wanted rotation of exactly 0 cannot be forced.
        /// </summary>
        private float idealNewRotation;

        private float defaultMaxRotation = .1f;

        /// <summary>
        /// Supplies the shared Frames rectangles that currentFrame is taken from.
        /// </summary>
        private EnemyOneManager manager;

        public EnemyOne(Game curGame, ref Texture2D theTexture, EnemyOneManager manager)
            : base(curGame, ref theTexture)
        {
            this.manager = manager; //I don't use the Game Components collection because this manager was created
            //after the Game components have finished initializing. Aka, adding a new GameComponent and wrapping it's 
            //initialize in the constructs will NOT get called with curGame.Components.Add(pm).
            texture = theTexture;
            game = (Game1)curGame;

            // Fills myPath with maxPathSize sentinels so that DuplicatePath and the indexed writes
            // can fill slots without growing the list.
            for (int i = 0; i < PathFinder.maxPathSize; i++)
            {
                myPath.Add(PathFinder.VectorEmpty);
            }
        }

        /// <summary>
        /// Brings a pooled enemy back to life. It must set position, destinationTarget and the
        /// level values before initEnemy, because initEnemy works out curTargetTile from
        /// destinationTarget and initBossEnemy reads startingLife.
        /// </summary>
        public void ReInit(Vector2 endTarget, Vector2 startPosition, float inputRotation, int level, bool inputIsBoss)
        {
            initialized = true;

            isBossEnemy = inputIsBoss;
            spriteRotation = inputRotation;
            idealNewRotation = inputRotation;
            position = startPosition;
            prevPosition = position;
            destinationTarget = endTarget;
            setLevelRelatedVariables(level);
            pathfindingInProgress = false;

            prevRotation = spriteRotation;

            initEnemy();

            // A healthbar is requested only the first time an enemy is used; later reuses keep the
            // same slot and just hide it.
            if (healthbarIndex == -1)
            {
                HealthbarManager healthbarManager = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
                healthbarIndex = healthbarManager.addHealthbar(Vector2.Zero, 0, 0.8f);
                healthbarManager.getHealthbar(healthbarIndex).isVisible = false;
            }
        }

        /// <summary>
        /// Clears the per-life state, then branches. Bosses exist and move at once. Normal enemies
        /// start stuck and hidden until a path is found, and unStick then sets exists.
        /// </summary>
        private void initEnemy()
        {
            curPathFinderIndex = -1;
            isDead = false;
            isAttacking = false;
            curAnimation = 0;
            pathfinderCooldown = 0;
            overridePathfinderCooldown = 0;
            pathfinderCooldownFast = 0;
            healthbarDisplayDuration = 0;
            freezeCount = 0f;
            deathCooldown = 0;
            attackingBarrier = false;
            exists = false;
            // Swaps in an empty list; drawing uses currentFrame, which is taken from the manager's
            // shared Frames list.
            Frames = new List<Rectangle>();

            spriteDepth = .82f;
            spriteScale = 1f;
            healthbarDisplayDuration = 0;
            map = game.actionScene.map;

            // First target is the destination's own tile, used until a path gives waypoints.
            curTargetTile = map.GetTile(destinationTarget);

            // Puts speed back to initialSpeed and works out the animation cooldown from it. Normal
            // enemies then get a new random speed in initNormalEnemy.
            unFreezeCreature();
            prevRotation = spriteRotation;

            currentFrame = manager.Frames[activeFrame];
            // Draws a value in the 0–2 range, and anything above 1 mirrors the sprite.
            float rand = Helper.RandomBetween(0, 2);
            if (rand > 1)
            {
                spriteEffect = SpriteEffects.FlipHorizontally;
            }
            else
            {
                spriteEffect = SpriteEffects.None;
            }
            // Bosses skip the path request: generatePath ignores bosses, and they steer at their
            // target directly.
            if (isBossEnemy)
            {
                initBossEnemy();
                return;
            }
            initNormalEnemy();
            // After initNormalEnemy has cleared the old path, so a path found in this call is
            // kept. It may come back complete, start an incremental search, or leave the enemy
            // stuck until a path finder is free.
            generatePath(false);
        }

        /// <summary>
        /// A boss spawns already existing and unstuck, with radius 60, scale 1.5 and speed 1. Speed
        /// 1 gives an animation cooldown of 3, so the animation advances every 3 ticks.
        /// </summary>
        private void initBossEnemy()
        {
            Radius = 60;
            life = ((startingLife / 2) + 400);
            spriteScale = 1.5f;
            speed = 1;
            initialSpeed = speed;
            exists = true;
            isStuck = false;
            setAnimationCooldown();
            // In Survival the boss goes straight for the closest player's tile instead of
            // destinationTarget.
            if (game.gameType == (int)GameType.Survival)
            {
                PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
                targetPlayer = findClosestPlayer();
                curTargetTile = map.GetTile(playerManager.GetPlayer(targetPlayer).position);
            }
            velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
            SetBounds();
            spriteColor = Color.White;
        }

        /// <summary>
        /// Clears any old path, marks the enemy stuck so it waits for a path, and gives it a random
        /// speed between 1.5 and 4.
        /// </summary>
        private void initNormalEnemy()
        {
            Radius = 30;

            for (int i = 0; i < PathFinder.maxPathSize; i++)
            {
                myPath[i] = PathFinder.VectorEmpty;
            }

            isStuck = true;
            spriteScale = 1f;
            setInitialSpeed();
            velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
            SetBounds();
        }

        /// <summary>
        /// Called with force true while the enemy waits to appear and with false each tick it
        /// walks. A search still running is carried on first. Otherwise a free finder is claimed
        /// and the search for the game type is started. If that left no search running and the
        /// enemy is stuck, the enemy is let loose when it has a path or already exists.
        /// </summary>
        public void generatePath(bool force)
        {
            if (isBossEnemy)
                return;

            PathFinderManager pathFinderManager = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));

            //If this AI had been generating a path
            if (pathfindingInProgress)
            {
                // Runs only while the search is still busy; the busy check after it decides
                // whether the result can be taken yet.
                if (pathFinderManager.pathFinders[curPathFinderIndex].isBusy)
                    pathFinderManager.pathFinders[curPathFinderIndex].ContinueFindPath();//Call this each loop, including when Enemy.Update() returns without calling this.

                if (pathFinderManager.pathFinders[curPathFinderIndex].isBusy)
                    return;


                //This indicates that the pathfinder class is no longer working and this AI class's precious spot is updated
                pathFinderManager.pathFinders[curPathFinderIndex].isLocked = false;
                pathfindingInProgress = false;

                // Once a search has finished, non-forced searches wait 30 ticks and then drop to
                // quick searches.
                resetPathfindingVariables();

                // A finished search lets a waiting enemy appear. This happens before the path is
                // checked, and Update undoes it when the path came back empty.
                if (isStuck)
                    unStick();

                // The finder's path is copied, so the finder can be reused for other enemies right
                // away.
                List<Vector2> tempPath = pathFinderManager.pathFinders[curPathFinderIndex].GetPath();
                DuplicatePath(ref tempPath);

                if (PathComplete())
                    return;

                // Takes the waypoint from the last filled slot and aims velocity at its tile
                // centre.
                curTargetTile = GetNextPathWaypoint();
                velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));

                return;
            }


            curPathFinderIndex = pathFinderManager.GetOpenPathFinder();

            // With all finders busy, a forced request that is not held back by the override
            // cooldown marks the enemy stuck, so it stops until a later tick finds a free finder.
            if (curPathFinderIndex == -1)//Indicates all path finders are busy
            {
                if (force && overridePathfinderCooldown == 0)
                {
                    isStuck = true;
                }
                return;//Try again later
            }

            if (game.gameType == (int)GameType.Defense)
            {
                generatePathDefense(force);
            }

            if (game.gameType == (int)GameType.Survival)
            {
                generatePathSurvival(force);
            }

            // Still stuck and no search pending after the mode search ran or was skipped.
            if (!pathfindingInProgress && isStuck)
            {

                // An enemy that has not appeared yet and has no path keeps waiting; Update calls
                // again next tick.
                if (PathComplete() && !exists)
                    return;

                unStick();
            }
        }

        /// <summary>
        /// Searches toward the fixed destinationTarget. With both cooldowns at 0, as initEnemy
        /// leaves them, it does a full search. That search resets them to 500 and 30. Later
        /// non-forced calls then wait 30 ticks and do a quick search, which resets them again, so a
        /// walking enemy gets a quick search about every 30 ticks.
        /// </summary>
        public void generatePathDefense(bool force)
        {
            bool quickSearch = false;
            if (life <= 0 || isDead)
                return;

            if (isAttacking)
                return;

            if (pathfinderCooldown > 0 && pathfinderCooldownFast > 0 && !force)
                return;

            if (pathfinderCooldown > 0 && pathfinderCooldownFast == 0 && !force)
            {
                quickSearch = true;
            }

            // A forced call is dropped while overridePathfinderCooldown runs, so forced searches
            // happen at most once per 30 ticks of walking.
            if (overridePathfinderCooldown > 0)
                if (force)
                    return;

            // Resets both cooldowns before searching, so a search that does not finish still
            // starts the 500/30 wait.
            resetPathfindingVariables();

            // A forced search marks the enemy stuck until generatePath sees the result and calls
            // unStick.
            if (force)
            {
                isStuck = true;
                overridePathfinderCooldown = 30;
            }

            PathFinderManager pathFinderManager = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));

            if (quickSearch)
            {
                // Quick search: 80 nodes with the last argument false. If the finder is still busy
                // afterwards, the finder is not locked, and the current path and target stay as
                // they are.
                pathFinderManager.pathFinders[curPathFinderIndex].FindPath(80, map.GetTile(position), map.GetTile(destinationTarget), false);
                if (pathFinderManager.pathFinders[curPathFinderIndex].isBusy)
                    return;
            }
            else
            {
                int maxNodes;
                // Forced searches get 80 nodes and others get MAX_SEARCH_NODES (20). Both use the
                // last argument true, which allows the search to go on over later calls.
                if (force)
                {
                    maxNodes = 80;
                }
                else
                {
                    maxNodes = MAX_SEARCH_NODES;
                }
                pathFinderManager.pathFinders[curPathFinderIndex].FindPath(maxNodes, map.GetTile(position), map.GetTile(destinationTarget), true);
                // An unfinished search locks this finder so GetOpenPathFinder will not hand it to
                // another enemy, and generatePath continues it on later calls.
                if (pathFinderManager.pathFinders[curPathFinderIndex].isBusy)
                {
                    pathFinderManager.pathFinders[curPathFinderIndex].isLocked = true;//Save this path finder when doing the long single path searches
                    pathfindingInProgress = true;
                    return;
                }
            }
            pathfindingInProgress = false;

            List<Vector2> tempPath = pathFinderManager.pathFinders[curPathFinderIndex].GetPath();
            DuplicatePath(ref tempPath);

            // An empty result keeps the current curTargetTile and velocity.
            if (PathComplete())
                return;

            curTargetTile = GetNextPathWaypoint();
            velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
        }

        /// <summary>
        /// Works like generatePathDefense, but it first points destinationTarget at the closest
        /// player's current position, so each search follows the players as they move.
        /// </summary>
        public void generatePathSurvival(bool force)
        {
            bool quickSearch = false;
            if (life <= 0 || isDead)
                return;

            if (isAttacking)
                return;

            if (pathfinderCooldown > 0 && pathfinderCooldownFast > 0 && !force)
                return;

            if (pathfinderCooldown > 0 && pathfinderCooldownFast == 0 && !force)
            {
                quickSearch = true;
            }

            if (overridePathfinderCooldown > 0)
                if (force)
                    return;

            resetPathfindingVariables();

            if (force)
            {
                isStuck = true;
                overridePathfinderCooldown = 30;
            }

            PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            targetPlayer = findClosestPlayer();
            destinationTarget = playerManager.GetPlayer(targetPlayer).position;

            PathFinderManager pathFinderManager = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));
            if (quickSearch && !force)
            {
                pathFinderManager.pathFinders[curPathFinderIndex].FindPath(80, map.GetTile(position), map.GetTile(destinationTarget), false);
                if (pathFinderManager.pathFinders[curPathFinderIndex].isBusy)
                    return;
            }
            else
            {
                int maxNodes;
                if (force)
                {
                    maxNodes = 80;
                }
                else
                {
                    maxNodes = MAX_SEARCH_NODES;
                }
                pathFinderManager.pathFinders[curPathFinderIndex].FindPath(maxNodes, map.GetTile(position), map.GetTile(destinationTarget), true);
                if (pathFinderManager.pathFinders[curPathFinderIndex].isBusy)
                {
                    pathFinderManager.pathFinders[curPathFinderIndex].isLocked = true;//Save this path finder when doing the long single path searches
                    pathfindingInProgress = true;
                    return;
                }
            }
            pathfindingInProgress = false;

            List<Vector2> tempPath = pathFinderManager.pathFinders[curPathFinderIndex].GetPath();
            DuplicatePath(ref tempPath);

            if (PathComplete())
                return;

            curTargetTile = GetNextPathWaypoint();
            velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
        }

        /// <summary>
        /// Copies exactly maxPathSize entries, so the finder's list must be at least that long.
        /// Copying keeps myPath apart from later searches by the same finder.
        /// </summary>
        private void DuplicatePath(ref List<Vector2> tempPath)
        {
            //Copies path into myPath
            for (int i = 0; i < PathFinder.maxPathSize; i++)
            {
                myPath[i] = tempPath[i];
            }
        }

        /// <summary>
        /// Waypoints are taken from the end, so slot 0 is the last one cleared. A sentinel there
        /// means none are left. For example, with [A, B, C, empty…] the calls return C, then B,
        /// then A, and then this returns true.
        /// </summary>
        public bool PathComplete()
        {
            if (myPath.Count == 0 || myPath[0] == PathFinder.VectorEmpty)
                return true;

            return false;
        }

        /// <summary>
        /// Precondition: PathComplete() is false. With slot 0 empty the scan stops at i = 0 and
        /// myPath[-1] throws. The slot just taken is set to the sentinel, so the next call returns
        /// the waypoint before it.
        /// </summary>
        public MapLocation GetNextPathWaypoint()
        {

            int i;
            for (i = 0; i < myPath.Count && myPath[i] != PathFinder.VectorEmpty; i++)
            { }

            Vector2 tile = myPath[i - 1];
            myPath[i - 1] = PathFinder.VectorEmpty;//Clear tile just in case

            return (new MapLocation((int)tile.X, (int)tile.Y));
        }

        /// <summary>
        /// Picks the nearest existing player by Manhattan distance, checking players One to Four. A
        /// strict less-than means a tie keeps the lower index. If player One does not exist, the
        /// others must be within 2560 to win, and One is returned when none qualify. For example,
        /// from (0,0), player Two at (100,50) scores 150 and player Three at (60,60) scores 120, so
        /// Three is picked.
        /// </summary>
        protected Microsoft.Xna.Framework.PlayerIndex findClosestPlayer()
        {
            float dist = 2560f;
            float minDist = dist;

            PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
            PlayerIndex closestPlayer = PlayerIndex.One;
            Player curPlayer = playerManager.GetPlayer(PlayerIndex.One);
            if (curPlayer.exists)
            {
                dist = Math.Abs(position.X - curPlayer.position.X) + Math.Abs(position.Y - curPlayer.position.Y);
                minDist = dist;
            }

            curPlayer = playerManager.GetPlayer(PlayerIndex.Two);
            if (curPlayer.exists)
            {
                dist = Math.Abs(position.X - curPlayer.position.X) + Math.Abs(position.Y - curPlayer.position.Y);

                if (dist < minDist)
                {
                    closestPlayer = PlayerIndex.Two;
                    minDist = dist;
                }
            }

            curPlayer = playerManager.GetPlayer(PlayerIndex.Three);
            if (curPlayer.exists)
            {
                dist = Math.Abs(position.X - curPlayer.position.X) + Math.Abs(position.Y - curPlayer.position.Y);

                if (dist < minDist)
                {
                    closestPlayer = PlayerIndex.Three;
                    minDist = dist;
                }
            }

            curPlayer = playerManager.GetPlayer(PlayerIndex.Four);
            if (curPlayer.exists)
            {
                dist = Math.Abs(position.X - curPlayer.position.X) + Math.Abs(position.Y - curPlayer.position.Y);

                if (dist < minDist)
                {
                    closestPlayer = PlayerIndex.Four;
                    minDist = dist;
                }
            }

            return closestPlayer;
        }

        /// <summary>
        /// Returns the enemy to the idle pool. With exists and isStuck both false, Update returns
        /// at once until ReInit runs again. A finder locked for an unfinished search is released so
        /// other enemies can use it.
        /// </summary>
        public void Reset()
        {
            idealNewRotation = 0f;
            spriteRotation = 0f;
            position = Vector2.Zero;
            prevPosition = position;
            exists = false;
            isDead = false;
            isAttacking = false;
            isStuck = false;
            curAnimation = 0;
            life = 0;
            pathfinderCooldown = 0;
            overridePathfinderCooldown = 0;
            healthbarDisplayDuration = 0;
            if (pathfindingInProgress && curPathFinderIndex != -1)
            {
                pathfindingInProgress = false;
                PathFinderManager pathFinderManager = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));
                pathFinderManager.pathFinders[curPathFinderIndex].isLocked = false;
            }
            curPathFinderIndex = -1;
            freezeCount = 0;
            deathCooldown = 0;
        }

        /// <summary>
        /// Normal enemies get a random base speed between 1.5 and 4.
        /// </summary>
        private void setInitialSpeed()
        {
            speed = Helper.RandomBetween(1.5f, 4f);
            initialSpeed = speed;
        }

        /// <summary>
        /// Faster enemies animate faster. Speed 1 gives 3, so a frame every 3 ticks; speed 2 gives
        /// 2; speed 3 gives 1, so a frame every tick. Speed 3.5 or more gives 0, which also
        /// advances every tick, because frameCooldown then drops below 1 on each decrement.
        /// </summary>
        private void setAnimationCooldown()
        {
            if (speed < 1.5)
            {
                defaultAnimationCooldown = 3;
            }
            if (speed >= 1.5 && speed < 2.5)
            {
                defaultAnimationCooldown = 2;
            }
            if (speed >= 2.5 && speed < 3.5)
            {
                defaultAnimationCooldown = 1;
            }
            if (speed >= 3.5)
            {
                defaultAnimationCooldown = 0;
            }
        }

        /// <summary>
        /// Marks the map tiles under the square SetBounds box as free of enemies; blockTile below
        /// passes false to mark them taken.
        /// </summary>
        public void unblockTile()
        {
            Map curMap = game.actionScene.map;
            curMap.setTileClearOfEnemy(GetBounds(), true);
        }

        public void blockTile()
        {
            Map curMap = game.actionScene.map;
            curMap.setTileClearOfEnemy(GetBounds(), false);
        }

        /// <summary>
        /// Three states. Not initialized, or not existing and not stuck, means idle, so the call
        /// returns. Not existing but stuck means waiting to appear, so a forced path request runs.
        /// If that lets the enemy appear, it also gets a full update in the same tick.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            bool tryAgain = false;
            if (!exists && !isStuck || !initialized)
            {
                return;
            }
            if (!exists && isStuck)
            {
                tryAgain = true; //This should be undone if we return from function. 
                if (pathfinderCooldown > 30)
                {
                    pathfinderCooldown = 30;
                }
                if (pathfinderCooldown > 0)
                {
                    pathfinderCooldown--;
                }
                generatePath(true);
            }
            // A spawn attempt that left no waypoints puts the enemy back to waiting, even if
            // generatePath had just called unStick.
            if (tryAgain && PathComplete())
            {
                isStuck = true;
                exists = false;
            }
            if (!exists && isStuck)
            {
                return;
            }


            if (game.gameType == (int)GameType.Defense)
            {
                UpdateDefense(gameTime);
            }
            if (game.gameType == (int)GameType.Survival)
            {
                UpdateSurvival(gameTime);
            }


            // The nightfall reveal wears off 10 ticks after the last setVisible.
            if (visible > 0)
                visible--;
        }

        /// <summary>
        /// Survival tick. In order, it counts down cooldowns, updates the healthbar, applies hits
        /// to the target player, applies freeze, slow and ice smoke, handles the attack timer and
        /// facing, updates pathing, advances the animation, moves the enemy and fades the corpse.
        /// </summary>
        public void UpdateSurvival(GameTime gameTime)
        {
            if (pathfinderCooldown > 0)
            {
                pathfinderCooldown--;
            }

            if (pathfinderCooldownFast > 0)
            {
                pathfinderCooldownFast--;
            }

            if (overridePathfinderCooldown > 0)
            {
                overridePathfinderCooldown--;
            }

            updateHealthbar();

            //This is to play damage sounds when an enemy is attacking a barrier and when the model is at the end of its attacking animation.
            if (isAttacking)
            {
                // Hits land only while the active frame is 298 or 305. Both frames lie inside the
                // attack ranges of animations 4 (250–333) and 10 (297–305).
                if (activeFrame == 298 || activeFrame == 305)
                {
                    if (life > 0 && exists)
                    {
                        if (!attackingBarrier)//Only damage the barrier when attack animation is complete
                        {
                            PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
                            // Each hit takes 4.15 from the target player. Which sound plays
                            // depends on the player's shield power.
                            playerManager.GetPlayer(targetPlayer).damagePlayer(4.15f);
                            if (!playerManager.GetPlayer(targetPlayer).isShieldPower)
                            {
                                playBunkerHit(.25f, 0f, .5f);//Base volume off distance from camera
                            }
                            else
                            {
                                playShieldHit(.15f, 0f, 0f);
                            }
                        }
                        else//Attacking Barrier
                        {
                            playBunkerHit(.25f, 0f, .5f);//Base volume off distance from camera
                        }
                    }
                }
            }

            // Freeze, slow and ice smoke apply only to a living enemy that exists.
            if (exists && !isDead)
            {
                // A frozen enemy recovers over time: freezeCount drops by 1 per tick, and
                // updateFreezeSpeed works speed out again from the new count.
                if (freezeCount > 0)
                {
                    freezeCount -= 1;
                    updateFreezeSpeed();
                }
                if (freezeCount == 0)
                {
                    unFreezeCreature();
                }
                // Slow power runs after the freeze handling, so each tick it wins with a quarter
                // of initialSpeed. It is based on initialSpeed, so it does not build up from tick
                // to tick.
                if (game.isSlowPower)
                {
                    speed = initialSpeed / 4;
                    velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
                    setAnimationCooldown();
                }
                // A heavier freeze makes smoke more often. freezeCount 400 gives 10 + 20 − 20 = 10
                // ticks, 100 gives 10 + 15 = 25, and 10 gives 29.5, truncated to 29.
                if (trailCooldown == 0 && freezeCount > 0)
                {
                    addIceSmoke();
                    float adjustCount = freezeCount;
                    if (adjustCount > 400)
                    {
                        adjustCount = 400;
                    }
                    trailCooldown = (int)(10 + (20 - (adjustCount / 20)));
                }
                else if (trailCooldown > 0)
                {
                    trailCooldown--;
                }
            }
            // While attacking, the enemy keeps tracking the player's position. idealNewRotation is
            // used only by MoveEnemy, which runs again only once the attack has ended.
            if (isAttacking && !isDead)
            {
                attackingCooldown -= 1;
                if (attackingCooldown == 0)
                {
                    isAttacking = false;
                    curAnimation = 0;
                    curFrameInAnimation = 0;
                }
                PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
                destinationTarget = playerManager.GetPlayer(targetPlayer).position;

                idealNewRotation = Helper.RotateToFaceVelocity(Helper.NormalizeVector(position, destinationTarget));
            }
            if (exists && !isDead && !isAttacking)
            {
                generatePath(false);
                // A Survival boss calls setNextWaypoint every tick, and that method spaces out its
                // retargeting. Other enemies move on only when they stand on their target tile.
                if ((map.GetTile(position).Equals(curTargetTile)) || (isBossEnemy && game.gameType == (int)GameType.Survival))
                {
                    setNextWaypoint();
                }
            }

            // A stuck enemy's animation stays frozen on its current frame.
            frameCooldown--;
            if (frameCooldown < 1 && !isStuck)
            {
                curFrameInAnimation++;
                frameCooldown = defaultAnimationCooldown;
            }


            setCurrentFrame();

            setCurrentTexture();

            if (exists && !isDead && !isAttacking)
            {
                MoveEnemy();
            }

            // The fade uses deathCooldown × 4 as the alpha over the last 60 ticks: 60 gives 240,
            // 30 gives 120 and 0 gives 0. At 0 the enemy stops existing and becomes idle.
            if (exists && isDead)
            {
                if (deathCooldown <= 60)
                {
                    spriteColor = new Color(spriteColor, (byte)(deathCooldown * 4));
                }
                if (deathCooldown == 0)
                {
                    exists = false;
                }
                if (deathCooldown > 0)
                {
                    deathCooldown--;
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Defense tick. It matches UpdateSurvival, but the target is the Bunker service: a warning
        /// is raised every tick while attacking it, and hits damage it. Slow power divides by 5
        /// instead of 4, and bounds are recomputed after the base update.
        /// </summary>
        public void UpdateDefense(GameTime gameTime)
        {
            if (pathfinderCooldown > 0)
            {
                pathfinderCooldown--;
            }

            if (pathfinderCooldownFast > 0)
            {
                pathfinderCooldownFast--;
            }

            if (overridePathfinderCooldown > 0)
            {
                overridePathfinderCooldown--;
            }

            updateHealthbar();

            //This is to play damage sounds when an enemy is attacking a barrier and when the model is at the end of its attacking animation.
            if (isAttacking)
            {
                if (life > 0 && exists)
                {
                    Bunker bunker = (Bunker)Game.Services.GetService(typeof(Bunker));
                    if (!attackingBarrier)//Only set warning the barrier when attack animation is beginning
                    {
                        // The warning is raised on every tick of an attack on the bunker, not only
                        // on hit frames.
                        bunker.SetWarning(20, position);
                    }
                    if (activeFrame == 298 || activeFrame == 305)//Hit animation
                    {
                        if (!attackingBarrier)//Only damage the barrier when attack animation is complete
                        {
                            // Each hit takes 4.15 from the bunker, and the sound chosen depends on
                            // the bunker's shield power.
                            bunker.damageBunker(4.15f);
                            if (!bunker.isShieldPower)
                            {
                                playBunkerHit(.25f, 0f, .5f);//Base volume off distance from camera
                            }
                            else
                            {
                                playShieldHit(.15f, 0f, .5f);//Base volume off distance from camera
                            }
                        }
                        else//Attacking Barrier or Boss
                        {
                            playBunkerHit(.25f, 0f, .5f);//Base volume off distance from camera
                        }
                    }
                }
            }

            if (exists && !isDead)
            {
                if (isAttacking)
                {
                    // The attack timer runs here only while the enemy exists and is alive.
                    attackingCooldown -= 1;
                    if (attackingCooldown == 0)
                    {
                        isAttacking = false;
                        curAnimation = 0;
                        curFrameInAnimation = 0;
                    }
                }

                if (freezeCount > 0)
                {
                    freezeCount -= 1;
                    updateFreezeSpeed();
                }
                if (freezeCount == 0)
                {
                    unFreezeCreature();
                }
                if (game.isSlowPower)
                {
                    speed = initialSpeed / 5;
                    velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
                    setAnimationCooldown();
                }
                if (trailCooldown == 0 && freezeCount > 0)
                {
                    addIceSmoke();
                    float adjustCount = freezeCount;
                    if (adjustCount > 400)
                    {
                        adjustCount = 400;
                    }
                    trailCooldown = (int)(10 + (20 - (adjustCount / 20)));
                }
                else if (trailCooldown > 0)
                {
                    trailCooldown--;
                }
            }
            if (exists && !isDead && !isAttacking)
            {
                generatePath(false);
                // Defense enemies move to the next waypoint only when the tile under them matches
                // curTargetTile.
                if ((map.GetTile(position).Equals(curTargetTile)))
                {
                    setNextWaypoint();
                }
            }

            frameCooldown--;
            if (frameCooldown < 1 && !isStuck)
            {
                curFrameInAnimation++;
                frameCooldown = defaultAnimationCooldown;
            }

            setCurrentFrame();

            setCurrentTexture();

            if (exists && !isDead && !isAttacking)
            {
                MoveEnemy();
            }

            if (exists && isDead)
            {
                if (deathCooldown <= 60)
                {
                    spriteColor = new Color(spriteColor, (byte)(deathCooldown * 4));
                }
                if (deathCooldown == 0)
                {
                    exists = false;
                }
                if (deathCooldown > 0)
                {
                    deathCooldown--;
                }
            }
            base.Update(gameTime);
            SetBounds();
        }

        protected void setNextWaypoint()
        {
            setNextWaypoint(false);
        }

        /// <summary>
        /// Chooses the next tile to walk toward. A Survival boss aims at its player's tile once
        /// every 61 calls. Otherwise the next path waypoint is used. When the path is used up,
        /// Defense heads straight for the destination tile. Survival tries one more non-forced
        /// search, and if that still gives nothing it heads straight for the player's tile.
        /// </summary>
        protected void setNextWaypoint(bool repeat)
        {
            if (isBossEnemy && game.gameType == (int)GameType.Survival)
            {
                // 60 calls are skipped after each retarget, so a boss updated every tick turns
                // toward the player once every 61 ticks.
                if (bossPathfindingCooldown > 0)
                {
                    bossPathfindingCooldown--;
                    return;
                }
                //Boss enemy should NOT use pathfinding if in survival mode because it needs to travel to wherever the player is (including diagonally).
                //So it will target the player directly and not use the pathfinding.
                PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
                curTargetTile = map.GetTile(playerManager.GetPlayer(targetPlayer).position);
                bossPathfindingCooldown--;
                velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
                bossPathfindingCooldown = 60;
                return;
            }

            if (!PathComplete())
            {
                curTargetTile = GetNextPathWaypoint();
                velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
            }
            else//Path is complete.
            {
                if (game.gameType == (int)GameType.Defense)//This should only be true when the path is completed
                {
                    curTargetTile = map.GetTile(destinationTarget);
                    velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
                    return;
                }
                // The single retry with repeat true stops the recursion: the second call falls
                // through to the direct chase.
                if (!repeat && !isBossEnemy)//Normal enemy is survival mode
                {
                    generatePath(false);
                    setNextWaypoint(true);
                }
                else//This should only be true in survival mode normal enemy
                {
                    PlayerManager playerManager = (PlayerManager)Game.Services.GetService(typeof(PlayerManager));
                    curTargetTile = map.GetTile(playerManager.GetPlayer(targetPlayer).position);
                    velocity = speed * Helper.NormalizeVector(position, map.GetTileCenter(curTargetTile));
                }
            }
        }

        /// <summary>
        /// Shows the healthbar only while the enemy exists, is alive, can be seen under nightfall
        /// and is still within 60 ticks of damage. It is drawn 50 units above the enemy, with life
        /// as a whole-number percent of startingLife. For example, 150 of 200 gives 75.
        /// </summary>
        private void updateHealthbar()
        {
            HealthbarManager healthbarManager = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
            if (!exists || life <= 0 || !isVisible())//Do NOT display healthbar if creature is not alive
            {
                healthbarManager.getHealthbar(healthbarIndex).isVisible = false;
                return;
            }
            if (healthbarDisplayDuration == 0)
            {
                healthbarManager.getHealthbar(healthbarIndex).isVisible = false;
                return;
            }
            else
            {
                healthbarDisplayDuration--;
            }
            //How far above the enemy should the healthbar be?
            Vector2 healthbarPosition = new Vector2(position.X, position.Y - 50);

            float percent = (life / startingLife) * 100;

            healthbarManager.updateHealthbar(healthbarIndex, healthbarPosition, (int)percent, .8f);
            healthbarManager.getHealthbar(healthbarIndex).isVisible = true;
        }

        /// <summary>
        /// Maps curAnimation to a frame range of the shared sheet. Animations 6 to 8, the death
        /// animations chosen by killCreature, hold on their last frame, and the rest loop. Any
        /// other value leaves activeFrame unchanged.
        /// </summary>
        protected void setCurrentFrame()
        {
            if (curAnimation == 0)
            {
                activeFrame = getFrame(0, 30);
                animationRepeatEnabled = true;
            }
            else if (curAnimation == 1)
            {
                activeFrame = getFrame(0, 120);
                animationRepeatEnabled = true;
            }
            else if (curAnimation == 2)
            {
                activeFrame = getFrame(150, 190);
                animationRepeatEnabled = true;
            }
            else if (curAnimation == 3)
            {
                activeFrame = getFrame(150, 210);
                animationRepeatEnabled = true;
            }
            else if (curAnimation == 4)
            {
                activeFrame = getFrame(250, 333);
                animationRepeatEnabled = true;
            }
            else if (curAnimation == 5)
            {
                activeFrame = getFrame(320, 400);
                animationRepeatEnabled = true;
            }
            else if (curAnimation == 6)
            {
                activeFrame = getFrame(390, 418);
                animationRepeatEnabled = false;
            }
            else if (curAnimation == 7)
            {
                activeFrame = getFrame(500, 550);
                animationRepeatEnabled = false;
            }
            else if (curAnimation == 8)
            {
                activeFrame = getFrame(565, 650);
                animationRepeatEnabled = false;
            }
            else if (curAnimation == 9)
            {
                activeFrame = getFrame(478, 500);//Close Range Attack
                animationRepeatEnabled = true;
            }
            else if (curAnimation == 10)//Boss' Attack
            {
                activeFrame = getFrame(297, 305);
                animationRepeatEnabled = true;
            }
            currentFrame = manager.Frames[activeFrame];
        }

        /// <summary>
        /// Frames are split across six textures of 112 frames each: 0–111, 112–223 and so on, with
        /// the last one holding 560–650. Bosses use their own set. An activeFrame outside 0–650
        /// leaves newTexture null, and that null is assigned.
        /// </summary>
        protected void setCurrentTexture()
        {
            Texture2D newTexture = null;
            if (activeFrame >= 0 && activeFrame <= 111)
            {
                if (isBossEnemy)
                {
                    newTexture = game.BossLiz1;
                }
                else
                {
                    newTexture = game.KillaLiz1;
                }
            }
            else if (activeFrame >= 112 && activeFrame <= 223)
            {
                if (isBossEnemy)
                {
                    newTexture = game.BossLiz2;
                }
                else
                {
                    newTexture = game.KillaLiz2;
                }
            }
            else if (activeFrame >= 224 && activeFrame <= 335)
            {
                if (isBossEnemy)
                {
                    newTexture = game.BossLiz3;
                }
                else
                {
                    newTexture = game.KillaLiz3;
                }
            }
            else if (activeFrame >= 336 && activeFrame <= 447)
            {
                if (isBossEnemy)
                {
                    newTexture = game.BossLiz4;
                }
                else
                {
                    newTexture = game.KillaLiz4;
                }
            }
            else if (activeFrame >= 448 && activeFrame <= 559)
            {
                if (isBossEnemy)
                {
                    newTexture = game.BossLiz5;
                }
                else
                {
                    newTexture = game.KillaLiz5;
                }
            }
            else if (activeFrame >= 560 && activeFrame <= 650)
            {
                if (isBossEnemy)
                {
                    newTexture = game.BossLiz6;
                }
                else
                {
                    newTexture = game.KillaLiz6;
                }
            }
            if (texture != newTexture)
            {
                texture = newTexture;
            }
        }

        /// <summary>
        /// Returns minFrame plus the offset, and the max frame itself is included. Past the end, a
        /// looping animation goes back to minFrame and resets the offset. A held one returns
        /// maxFrame while the offset keeps growing. For example, getFrame(150, 190) at offset 45
        /// gives 150, and at offset 40 gives 190.
        /// </summary>
        protected int getFrame(int minFrameInAnimation, int maxFrameInAnimation)
        {
            int curFrame = minFrameInAnimation + curFrameInAnimation;
            int totalFrames = maxFrameInAnimation - minFrameInAnimation;
            if (curFrameInAnimation > totalFrames)
            {
                if (animationRepeatEnabled)
                {
                    curFrame = minFrameInAnimation;
                    curFrameInAnimation = 0;
                }
                else
                {
                    curFrame = maxFrameInAnimation;
                }
            }
            return curFrame;
        }

        /// <summary>
        /// The arguments are capped at 1 with no lower bound. Truncating a random value below 3.9
        /// gives an index from 0 to 3 into soundMetalHits.
        /// </summary>
        private void playBunkerHit(float volume, float pitch, float pan)
        {
            if (pan > 1)
            {
                pan = 1;
            }
            if (volume > 1)
            {
                volume = 1;
            }
            if (pitch > 1)
            {
                pitch = 1;
            }
            int v = (int)Helper.RandomBetween(0f, 3.9f);//there are 4 possibilities
            SoundHelper.PlaySound(game.soundMetalHits[v], game.soundVolume, volume, pitch, pan);
        }

        /// <summary>
        /// Caps the arguments the same way and plays one fixed soundEngine entry.
        /// </summary>
        private void playShieldHit(float volume, float pitch, float pan)
        {
            if (pan > 1)
            {
                pan = 1;
            }
            if (volume > 1)
            {
                volume = 1;
            }
            if (pitch > 1)
            {
                pitch = 1;
            }
            SoundHelper.PlaySound(game.soundEngine[33], game.soundVolume, volume, pitch, pan);
        }

        /// <summary>
        /// Steps by speed along the normalized velocity. For example, speed 2 with velocity (3,4)
        /// becomes (0.6,0.8), a move of (1.2,1.6). prevPosition and prevRotation are saved first so
        /// that revertPosition can undo the step.
        /// </summary>
        protected void MoveEnemy()
        {
            if (isDead || isStuck)
            {
                return;
            }
            prevPosition = position;
            velocity.Normalize();
            position.X += speed * velocity.X;
            position.Y += speed * velocity.Y;

            // The override is used for one move only and then cleared back to 0.
            if (idealNewRotation == 0)//If we did not specify a specific rotation, quickly rotate to face direction were moving.
            {
                if (velocity != Vector2.Zero)
                {
                    prevRotation = spriteRotation;
                    spriteRotation = Helper.RotateToFaceVelocity(velocity);
                }
            }
            else//If we did specify a rotation, immediately rotate to face it
            {
                prevRotation = spriteRotation;
                spriteRotation = idealNewRotation;
            }
            idealNewRotation = 0;

            SetBounds();
        }

        /// <summary>
        /// Puts back the base speed and its matching animation rate. Update calls this on every
        /// tick that freezeCount is 0.
        /// </summary>
        public void unFreezeCreature()
        {
            isFrozen = false;
            speed = initialSpeed;
            setAnimationCooldown();
        }

        /// <summary>
        /// Each call adds 10 up to 400, so 40 calls from zero reach the cap, and calls after that
        /// set isFrozen.
        /// </summary>
        public void freezeCreature()
        {
            if (freezeCount >= 400)
            {
                isFrozen = true;
            }
            else
            {
                freezeCount += 10;
            }
        }

        /// <summary>
        /// The speed is initialSpeed × 100 / count, kept between 1 and initialSpeed. With
        /// initialSpeed 3, a count of 50 gives 6, capped to 3; 200 gives 1.5; 400 gives 0.75,
        /// raised to 1. A count of 0 divides by zero to infinity, which is then capped to
        /// initialSpeed.
        /// </summary>
        private void updateFreezeSpeed()
        {
            float adjustCount = freezeCount;
            if (adjustCount > 400)
            {
                adjustCount = 400;
            }
            speed = initialSpeed / (4 * (adjustCount / 400));
            if (speed > initialSpeed)
            {
                speed = initialSpeed;
            }
            if (speed < 1)
            {
                speed = 1;
            }
            setAnimationCooldown();
        }

        /// <summary>
        /// Makes the enemy appear and move. It blocks forced searches for at least 30 ticks and
        /// restarts the search cooldowns.
        /// </summary>
        private void unStick()
        {
            spriteColor = Color.White;
            isStuck = false;
            exists = true;
            if (overridePathfinderCooldown < 30)
            {
                overridePathfinderCooldown = 30;
            }
            resetPathfindingVariables();
        }

        private void resetPathfindingVariables()
        {
            pathfinderCooldown = 500;
            pathfinderCooldownFast = 30;
        }

        /// <summary>
        /// Undoes the last MoveEnemy step, both position and rotation, and rebuilds the bounds.
        /// </summary>
        public void revertPosition()
        {
            position = prevPosition;
            spriteRotation = prevRotation;
            SetBounds();
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Only lowers life and shows the healthbar for 60 ticks. Dying is handled by killCreature,
        /// which has to be called separately.
        /// </summary>
        public void damageCreature(int damage)
        {
            life -= damage;
            healthbarDisplayDuration = 60;
        }

        /// <summary>
        /// A second call only clears isAttacking. The first call picks death animation 6, 7 or 8 by
        /// truncating a random value below 2.99, starts the 240-tick fade and releases a locked
        /// path finder. spriteDepth 0 puts the corpse on its own draw layer.
        /// </summary>
        public void killCreature()
        {
            isAttacking = false;
            if (isDead)
            {
                return;
            }
            spriteDepth = 0f;
            life = 0;
            isDead = true;
            deathCooldown = 240;
            defaultAnimationCooldown = 1;
            isStuck = false;
            curAnimation = 6 + (int)Helper.RandomBetween(0, 2.99f);
            curFrameInAnimation = 0;
            if (pathfindingInProgress)
            {
                pathfindingInProgress = false;
                PathFinderManager pathFinderManager = (PathFinderManager)Game.Services.GetService(typeof(PathFinderManager));
                pathFinderManager.pathFinders[curPathFinderIndex].isLocked = false;
            }
            if (healthbarIndex != -1)
            {
                HealthbarManager healthbarManager = (HealthbarManager)Game.Services.GetService(typeof(HealthbarManager));
                healthbarManager.getHealthbar(healthbarIndex).isVisible = false;
            }
        }

        /// <summary>
        /// Aims at a barrier. An ongoing attack on something other than a barrier is left alone. A
        /// barrier attack already under way only gets its aim updated. A new attack starts
        /// animation 10.
        /// </summary>
        public void setCreatureAttacking(Vector2 inputBarrierPosition)
        {
            if (isAttacking && !attackingBarrier)
                return;
            barrierPosition = inputBarrierPosition;
            prevRotation = spriteRotation;
            spriteRotation = Helper.RotateToFaceVelocity(Helper.NormalizeVector(position, inputBarrierPosition));
            if (isDead || isAttacking)
                return;

            curAnimation = 10;
            curFrameInAnimation = 0;
            attackingBarrier = true;
            isAttacking = true;
        }
        public void setCreatureAttacking()
        {
            setCreatureAttacking(PlayerIndex.One);
        }
        /// <summary>
        /// Attacks a player, or the bunker in Defense, using animation 4 in Defense and 10 in
        /// Survival. It faces destinationTarget rather than the player's own position.
        /// </summary>
        public void setCreatureAttacking(PlayerIndex playerIndex)
        {
            if (isDead || isAttacking)
                return;
            if (game.gameType == (int)GameType.Defense)
            {
                curAnimation = 4;
            }
            if (game.gameType == (int)GameType.Survival)
            {
                curAnimation = 10;
            }
            curFrameInAnimation = 0;
            isAttacking = true;
            targetPlayer = playerIndex;
            prevRotation = spriteRotation;
            spriteRotation = Helper.RotateToFaceVelocity(Helper.NormalizeVector(position, destinationTarget));
            attackingBarrier = false;
        }

        private void addIceSmoke()
        {
            IceSmokeParticleSystem iceSmokeParticleSystem = (IceSmokeParticleSystem)Game.Services.GetService(typeof(IceSmokeParticleSystem));
            iceSmokeParticleSystem.AddParticles(position, this);
        }

        /// <summary>
        /// Predicts the position ticksAhead ticks from now at the current speed and heading. For
        /// example, speed 2, 10 ticks and velocity (1,0) give +20 in X.
        /// </summary>
        public Vector2 peekPositionAhead(int ticksAhead)
        {
            return position + ticksAhead * speed * Vector2.Normalize(velocity);
        }

        /// <summary>
        /// A square box centred on position, 71 units for normal enemies and 107 for bosses, times
        /// spriteScale. For a boss at scale 1.5 that is 160.5, truncated to a width of 160.
        /// </summary>
        public override void SetBounds()
        {
            float baseBoxSize;
            if (isBossEnemy)
            {
                baseBoxSize = 107;
            }
            else
            {
                baseBoxSize = 71;
            }
            curBounds = new Rectangle(
                (int)(position.X - (baseBoxSize * spriteScale) / 2),
                (int)(position.Y - (baseBoxSize * spriteScale) / 2),
                (int)(baseBoxSize * spriteScale),
                (int)(baseBoxSize * spriteScale));
        }

        public virtual bool CheckCollisionExpensive(Rectangle rect)
        {
            return GetBoundsExpensive().Intersects(rect);
        }

        /// <summary>
        /// Starts from the current frame's rectangle centred on position. It moves it by (34, 20)
        /// and resizes it to 35 × 71, both times scale, and then takes the bounding box after
        /// rotation. For example, at scale 1 a 100 × 120 frame at (500,500) gives (484, 460, 35,
        /// 71) before rotation.
        /// </summary>
        public Rectangle GetBoundsExpensive()
        {
            Rectangle bounds = new Rectangle(
                (int)(position.X - (currentFrame.Width * spriteScale) / 2),
                (int)(position.Y - (currentFrame.Height * spriteScale) / 2),
                (int)(currentFrame.Width * spriteScale),
                (int)(currentFrame.Height * spriteScale));
            bounds.X += (int)(34 * spriteScale);
            bounds.Y += (int)(20 * spriteScale);
            bounds.Width = (int)(35 * spriteScale);
            bounds.Height = (int)(71 * spriteScale);

            return Helper.CalculateBoundingRectangle(bounds, spriteRotation);
        }

        /// <summary>
        /// You specify the bound size here. Making it smaller will mean less bullets will have to be tranversed when looking for collisions.
        /// IE bullet grid, player, etc.
        /// </summary>
        /// <param name="boundSize"></param>
        /// <returns></returns>
        public Rectangle GetBoundsSimple(int boundSize)
        {
            // A square of side 2 × boundSize centred on position; boundSize 30 gives a 60 × 60
            // box.
            return new Rectangle(
                    (int)(position.X - boundSize),
                    (int)(position.Y - boundSize),
                    boundSize * 2,
                    boundSize * 2);
        }

        /// <summary>
        /// With nightfall off, enemies can always be seen. With it on, they can be seen only for 10
        /// ticks after each setVisible.
        /// </summary>
        public bool isVisible()
        {
            if (!game.nightfallEnabled)
            {
                return true;
            }
            if (visible > 0)
            {
                return true;
            }
            return false;
        }

        public void setVisible()
        {
            visible = 10;
        }

        private void setLevelRelatedVariables(int level)
        {
            this.startingLife = level * 100;//level 1 == 100; level 2 == 200; custom level 9 = 900; level 25 = 2500
            this.life = startingLife;
        }

        /// <summary>
        /// Draw does nothing, so the caller draws corpses here and living enemies in DrawHUD, and
        /// the two can go in separate passes.
        /// </summary>
        public void DrawDead(GameTime gameTime)
        {
            if (!isDead)
            {
                return;
            }
            base.Draw(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
        }

        public void DrawHUD(GameTime gameTime)
        {
            if (isDead)
            {
                return;
            }
            base.Draw(gameTime);
        }
    }
}
