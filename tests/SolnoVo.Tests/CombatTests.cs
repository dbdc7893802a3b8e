using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace SolnoVo.Tests
{
    /// <summary>
    /// Issue 5's combat classes in play: towers, rockets and lasers, path finders and lights.
    /// </summary>
    public class CombatTests
    {
        // Towers: a built tower blocks its tile, fights a visible enemy in range but neither a
        // hidden one nor one out of range, and frees the tile when destroyed.
        [Theory]
        [InlineData("rocket", 170)]
        [InlineData("ice", 150)]
        [InlineData("laser", 270)]
        public void TowerBlocksItsTileAndAttacksOnlyAVisibleEnemyInRange(string kind, int farAway)
        {
            TestGame g = NewGame();
            Vector2 towerAt = new Vector2(220, 540);
            EnemyOne near = null, far = null;
            Action destroyTower = null;
            bool placed = false, blocked = false, attackedHidden = true, attackedNear = false, attackedFar = true, freed = false;
            g.At(30, () => { Night(g); near = AddEnemy(g); far = AddEnemy(g); destroyTower = Build(g, kind, towerAt); });
            Hold(g, () => near, new Vector2(300, 540), 30, 260);
            // Just out of the tower's range (150, 120, 250) but where its shot would reach.
            Hold(g, () => far, new Vector2(220, 540 - farAway), 30, 260);
            g.At(90, () => { placed = near.exists && far.exists; blocked = !TileClear(g, towerAt); attackedHidden = Attacked(near); });
            for (int f = 91; f < 260; f++)
            {
                // What CollisionManager does for an enemy in a light.
                g.At(f, () => { near.setVisible(); far.setVisible(); });
            }
            g.At(260, () => { attackedNear = Attacked(near); attackedFar = Attacked(far); destroyTower(); });
            g.At(263, () => freed = TileClear(g, towerAt));
            g.Play();
            Assert.True(placed, "the enemies were not placed on the map");
            Assert.True(blocked, "the tower's tile is not blocked");
            Assert.False(attackedHidden, "the tower attacked an enemy hidden by the night");
            Assert.True(attackedNear, "the tower did not attack a visible enemy in range");
            Assert.False(attackedFar, "the tower attacked an enemy out of range");
            Assert.True(freed, "the destroyed tower's tile stays blocked");
        }

        // Rockets and lasers from pick-ups: the player's rocket and laser, fired with the right
        // stick, damage an enemy through CollisionManager; the pick-up laser kills outright.
        [Fact]
        public void PlayersRocketAndLaserHitAnEnemy()
        {
            TestGame g = NewGame();
            EnemyOne first = null, second = null;
            float lifeAfterRocket = 0;
            bool secondDead = false;
            // Player 1 stands at (640, 260) facing up; the stick aims up, past the 80 pixels after
            // which a tower's rocket would blow up.
            g.At(30, () => { first = AddEnemy(g); Player1(g).setRocketPower(); });
            Hold(g, () => first, new Vector2(640, 30), 31, 90);
            g.At(40, () => g.SetAxis(3, -32768));
            g.At(90, () => { g.SetAxis(3, 0); lifeAfterRocket = first.life; });
            g.At(100, () => { second = AddEnemy(g); Player1(g).setLaserPower(); });
            Hold(g, () => second, new Vector2(640, 30), 101, 150);
            g.At(110, () => g.SetAxis(3, -32768));
            g.At(150, () => { g.SetAxis(3, 0); secondDead = second.isDead; });
            g.Play();
            Assert.True(lifeAfterRocket < 100, "the rocket did no damage");
            Assert.True(secondDead, "the pick-up laser did not kill the enemy");
        }

        // Enemies finding their way: with every enemy path finder locked a new enemy is refused
        // one and waits off the map, while the players' reserved finders stay free; once they are
        // unlocked, more enemies than there are finders all find a path.
        [Fact]
        public void PathFindersAreHandedOutAndRefusedWhenAllLocked()
        {
            TestGame g = NewGame();
            EnemyOne waiting = null;
            bool refused = false, reservedFree = false, reservedRefused = false;
            int placed = 0;
            g.At(30, () =>
            {
                PathFinderManager pfm = Service<PathFinderManager>(g);
                for (int i = pfm.GetOpenPathFinder(); i != -1; i = pfm.GetOpenPathFinder())
                {
                    pfm.pathFinders[i].isLocked = true;
                }
                reservedFree = pfm.GetOpenReservedPathFinder() != -1;
                waiting = AddEnemy(g);
            });
            g.At(60, () =>
            {
                PathFinderManager pfm = Service<PathFinderManager>(g);
                refused = !waiting.exists && waiting.isStuck;
                foreach (PathFinder finder in pfm.pathFinders)
                {
                    finder.isLocked = true;
                }
                reservedRefused = pfm.GetOpenReservedPathFinder() == -1;
                foreach (PathFinder finder in pfm.pathFinders)
                {
                    finder.isLocked = false;
                }
                for (int i = 0; i < 13; i++)
                {
                    AddEnemy(g);
                }
            });
            g.At(200, () => placed = Service<EnemyOneManager>(g).AllObjects.Count(c => c.exists));
            g.Play();
            Assert.True(reservedFree, "enemies took the players' reserved path finders");
            Assert.True(refused, "an enemy was placed with every path finder locked");
            Assert.True(reservedRefused, "a reserved path finder was handed out while all were locked");
            Assert.Equal(14, placed);
        }

        // Charged shots: player 1's charged shot, fired with the right stick while the right
        // trigger is held, shows player 1's frame (frame 1 of BulletBasic's five).
        [Fact]
        public void ChargedShotShowsItsOwnersFrame()
        {
            TestGame g = NewGame();
            int[] frames = null;
            g.At(40, () => { g.SetAxis(5, 32767); g.SetAxis(3, -32768); });
            g.At(45, () =>
            {
                g.SetAxis(5, 0);
                g.SetAxis(3, 0);
                frames = Service<BulletManager>(g).AllBullets.Where(b => b.exists && b.chargedShot && b.playerOwner == PlayerIndex.One).Select(b => b.activeFrame).ToArray();
            });
            g.Play();
            Assert.NotEmpty(frames);
            Assert.All(frames, f => Assert.Equal(1, f));
        }

        // A bomb's blast: its ripple starts at pi / 0.1 and slows toward pi / 0.3, as the bomb
        // shader's cycle runs; it is never infinite.
        [Fact]
        public void BombBlastRipplesWithinItsCycle()
        {
            TestGame g = NewGame();
            float wave = float.NaN;
            g.At(30, () => Service<BombManager>(g).addBomb(Vector2.Zero, new Vector2(300, 300), 0f, PlayerIndex.One));
            g.At(40, () =>
            {
                DistortShader blast = Service<DistortManager>(g).AllObjects.First(d => d.exists);
                wave = (float)typeof(DistortShader).GetField("wave", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(blast);
            });
            g.Play();
            Assert.InRange(wave, Math.PI / 0.3, Math.PI / 0.1 + 0.001);
        }

        // An enemy whose first search ends at once (survival, player 1 beside its spawn point)
        // keeps the path it found and is not left stuck.
        [Fact]
        public void EnemyKeepsAPathFoundAtOnce()
        {
            TestGame g = new TestGame();
            bool complete = true, stuck = true;
            g.At(10, () =>
            {
                g.gameType = (int)GameType.Survival;
                g.player1Enabled = true;
                g.actionScene.ReInit();
                g.ShowScene(g.actionScene);
            });
            g.At(30, () =>
            {
                Player1(g).position = new Vector2(140, 380);
                EnemyOne enemy = Service<EnemyOneManager>(g).AllObjects.First(c => !c.exists && !c.isStuck);
                enemy.ReInit(new Vector2(640, 360), new Vector2(0, 380), 0f, 1, false);
                complete = enemy.PathComplete();
                stuck = enemy.isStuck;
            });
            g.Play();
            Assert.False(complete, "the path found at once was cleared");
            Assert.False(stuck, "the enemy was left stuck with its path found");
        }

        // A path finder's own waypoints: a path that winds through rows of walls and fills all
        // its slots is handed out from the start to the goal, and is complete once used up.
        [Fact]
        public void PathFinderHandsOutAFullPathFromStartToGoal()
        {
            TestGame g = NewGame();
            MapLocation first = new MapLocation(-1, -1), last = new MapLocation(-1, -1);
            int handedOut = 0;
            bool complete = false;
            g.At(30, () =>
            {
                Map map = g.actionScene.map;
                // Walls on every odd row, open at the right end and the left end in turn.
                for (int y = 1; y < 17; y += 2)
                {
                    for (int x = 0; x < 32; x++)
                    {
                        map.setTileClear(new MapLocation(x, y), x == (y % 4 == 1 ? 31 : 0));
                    }
                }
                PathFinderManager pfm = Service<PathFinderManager>(g);
                PathFinder finder = pfm.pathFinders[pfm.GetOpenPathFinder()];
                finder.FindPath(1000, new MapLocation(0, 0), new MapLocation(0, 16), false);
                first = finder.GetNextWaypoint();
                for (handedOut = 1; !finder.Complete; handedOut++)
                {
                    last = finder.GetNextWaypoint();
                }
                complete = finder.Complete;
            });
            g.Play();
            Assert.Equal(new MapLocation(0, 0), first);
            Assert.Equal(new MapLocation(0, 16), last);
            Assert.Equal(PathFinder.maxPathSize, handedOut);
            Assert.True(complete);
        }

        // Lights at night: a flare and the player's flashlight reveal enemies in their light, and
        // an enemy in the dark stays hidden.
        [Fact]
        public void LightsRevealEnemiesAtNight()
        {
            TestGame g = NewGame();
            EnemyOne byFlare = null, ahead = null, inDark = null;
            bool flareShows = false, flashlightShows = false, darkHides = false, allPlaced = false;
            g.At(30, () =>
            {
                Night(g);
                Service<FlareManager>(g).addFlare(new Vector2(250, 550), 0f, PlayerIndex.One);
                byFlare = AddEnemy(g);
                ahead = AddEnemy(g);
                inDark = AddEnemy(g);
            });
            // Player 1 stands at (640, 260), turned to face right.
            g.At(31, () => Player1(g).spriteRotation = MathHelper.PiOver2);
            Hold(g, () => byFlare, new Vector2(280, 550), 30, 80);
            Hold(g, () => ahead, new Vector2(1100, 260), 30, 80);
            Hold(g, () => inDark, new Vector2(1000, 600), 30, 80);
            g.At(80, () =>
            {
                allPlaced = byFlare.exists && ahead.exists && inDark.exists;
                flareShows = byFlare.isVisible();
                flashlightShows = ahead.isVisible();
                darkHides = !inDark.isVisible();
            });
            g.Play();
            Assert.True(allPlaced, "the enemies were not placed on the map");
            Assert.True(flareShows, "the flare did not reveal the enemy beside it");
            Assert.True(flashlightShows, "the flashlight did not reveal the enemy ahead");
            Assert.True(darkHides, "an enemy in the dark was revealed");
        }

        /// <summary>A Defense game for player 1, started at update 10 as Game1's story scene does.</summary>
        static TestGame NewGame()
        {
            TestGame g = new TestGame();
            g.At(10, () =>
            {
                g.gameType = (int)GameType.Defense;
                g.player1Enabled = true;
                g.actionScene.ReInit();
                g.ShowScene(g.actionScene);
            });
            return g;
        }

        static T Service<T>(Game g)
        {
            return (T)g.Services.GetService(typeof(T));
        }

        static Player Player1(Game g)
        {
            return Service<PlayerManager>(g).GetPlayer(PlayerIndex.One);
        }

        /// <summary>Deep night, as RoundManager's initiateDusk reaches it after 6000 updates.</summary>
        static void Night(TestGame g)
        {
            g.actionScene.initiateDusk();
            typeof(ActionScene).GetField("count", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(g.actionScene, 6000);
        }

        /// <summary>A level 1 enemy added the way RoundManager adds one; returns the new one.</summary>
        static EnemyOne AddEnemy(Game g)
        {
            EnemyOneManager enemies = Service<EnemyOneManager>(g);
            EnemyOne[] before = enemies.AllObjects.Where(c => !c.isDead).ToArray();
            enemies.addNewEnemy(1, false);
            return enemies.AllObjects.First(c => !c.isDead && !before.Contains(c));
        }

        /// <summary>Puts the enemy back at the place before each update from 'from' to 'to'.</summary>
        static void Hold(TestGame g, Func<EnemyOne> enemy, Vector2 at, int from, int to)
        {
            for (int f = from; f <= to; f++)
            {
                g.At(f, () => { enemy().position = at; enemy().prevPosition = at; });
            }
        }

        /// <summary>Builds a tower of the kind through its manager; returns what destroys it (life 0, as a boss leaves it).</summary>
        static Action Build(Game g, string kind, Vector2 at)
        {
            switch (kind)
            {
                case "rocket":
                    RocketTowerManager rockets = Service<RocketTowerManager>(g);
                    rockets.addTower(at, 0f, PlayerIndex.One, false, true);
                    RocketTower rocket = rockets.AllObjects.First(t => t.exists);
                    return () => rocket.life = 0;
                case "ice":
                    IceTowerManager ices = Service<IceTowerManager>(g);
                    ices.addTower(at, 0f, PlayerIndex.One, false, true);
                    IceTower ice = ices.AllObjects.First(t => t.exists);
                    return () => ice.life = 0;
                default:
                    LaserTowerManager lasers = Service<LaserTowerManager>(g);
                    lasers.addTower(at, 0f, PlayerIndex.One, false, true);
                    LaserTower laser = lasers.AllObjects.First(t => t.exists);
                    return () => laser.life = 0;
            }
        }

        static bool TileClear(TestGame g, Vector2 at)
        {
            Map map = g.actionScene.map;
            return map.IsTileClear(map.GetTile(at));
        }

        /// <summary>Damaged, or slowed by ice (EnemyOne keeps its freeze count protected).</summary>
        static bool Attacked(EnemyOne enemy)
        {
            float freezeCount = (float)typeof(EnemyOne).GetField("freezeCount", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enemy);
            return enemy.life < enemy.startingLife || freezeCount > 0;
        }
    }
}
