using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace SolnoVo.Tests
{
    /// <summary>
    /// Mends in play: weapon change, flares, the night loop, the enemies' look-ahead,
    /// the barrier upgrade's price and a full light pool. Each game is started as the story scene
    /// starts a new one (ReInit, then ShowScene) with player 1 on pad 1 (or on the keyboard
    /// without a pad).
    /// </summary>
    public class SlipTests
    {
        const int Start = 25;

        static TestGame InPlay(bool withPad, GameType mode, Action afterReInit = null)
        {
            var g = new TestGame(withPad);
            return g.At(Start, () =>
            {
                g.player1Enabled = true;
                g.gameType = (int)mode;
                g.actionScene.ReInit();
                afterReInit?.Invoke();
                g.ShowScene(g.actionScene);
            });
        }

        static Player P1(TestGame g) => ((PlayerManager)g.Services.GetService(typeof(PlayerManager))).GetPlayer(PlayerIndex.One);
        static FlareManager Flares(TestGame g) => (FlareManager)g.Services.GetService(typeof(FlareManager));
        static BarrierManager Barriers(TestGame g) => (BarrierManager)g.Services.GetService(typeof(BarrierManager));

        static FieldInfo Field(Type type, string name) => type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Holds the left trigger (build mode) and puts player 1's own barrier under the build cursor.</summary>
        static Barrier OwnBarrierUnderCursor(TestGame g)
        {
            Vector2 tile = (Vector2)Field(typeof(Player), "tileBasedBuildPosition").GetValue(P1(g));
            Barriers(g).addBarrier(tile, 0f, PlayerIndex.One, false, 0, true);
            return Barriers(g).AllObjects.First(b => b.exists && b.position == tile);
        }

        // Guards the weapon change: LB switches to the other gun power held (laser, then
        // spreader), updatePower keeps that choice, and LB again goes back.
        [Fact]
        public void LeftShoulderSwitchesAmongHeldGunPowers()
        {
            var g = InPlay(true, GameType.Survival);
            int first = -1, chosen = -1, back = -1;
            g.At(40, () => { P1(g).setSpreaderPower(); P1(g).setLaserPower(); })
                .At(45, () => first = P1(g).gunType)
                .Tap(46, TestGame.Buttons.LeftShoulder)
                .At(70, () => chosen = P1(g).gunType)
                .Tap(71, TestGame.Buttons.LeftShoulder)
                .At(90, () => back = P1(g).gunType)
                .Play();
            Assert.Equal(3, first);
            Assert.Equal(1, chosen);
            Assert.Equal(3, back);
        }

        // Guards updatePower's hand-over: when the power chosen with Tab runs out, the other gun
        // power still held applies again.
        [Fact]
        public void ChosenPowerRunningOutFallsBackToTheOtherHeldPower()
        {
            var g = InPlay(false, GameType.Survival);
            int chosen = -1, after = -1;
            g.At(40, () => { P1(g).setSpreaderPower(); P1(g).setLaserPower(); })
                .Key(45, TestGame.KeyTab)
                .At(60, () =>
                {
                    chosen = P1(g).gunType;
                    Field(typeof(Player), "spreaderCooldown").SetValue(P1(g), 3);
                })
                .At(70, () => after = P1(g).gunType)
                .Play();
            Assert.Equal(1, chosen);
            Assert.Equal(3, after);
        }

        // Guards the flares: a new game gives player 1 two flares, and at night A lights one from
        // FlareManager's pool and spends it; FlareManager's Reset puts out its light.
        [Fact]
        public void AtNightAFlareIsLitAndSpent()
        {
            var g = InPlay(true, GameType.Survival);
            int before = -1, after = -1, lit = -1, lightsPutOut = -1;
            g.At(40, () => { g.actionScene.initiateDusk(); before = P1(g).curFlaresAvailable; })
                .Tap(41, TestGame.Buttons.A)
                .At(60, () => { after = P1(g).curFlaresAvailable; lit = 8 - Flares(g).flaresLeft(); })
                .At(61, () =>
                {
                    LightEngine lights = (LightEngine)g.Services.GetService(typeof(LightEngine));
                    lightsPutOut = lights.AllObjects.Count(l => l.exists);
                    Flares(g).Reset();
                    lightsPutOut -= lights.AllObjects.Count(l => l.exists);
                })
                .Play();
            Assert.Equal(2, before);
            Assert.Equal(1, after);
            Assert.Equal(1, lit);
            Assert.Equal(1, lightsPutOut);
        }

        // Guards the night loop: after a game that reached dusk, a new game's pause and resume in
        // daytime leave the night loop off.
        [Fact]
        public void NightLoopStaysOffByDayInTheNextGame()
        {
            var g = InPlay(true, GameType.Survival);
            bool playing = true;
            g.At(40, () => g.actionScene.initiateDusk())
                .At(50, () => g.ShowScene(g.startScene))
                .At(60, () => { g.actionScene.ReInit(); g.ShowScene(g.actionScene); })
                .At(70, () => g.actionScene.Paused = true)
                .At(75, () => g.actionScene.Paused = false)
                .At(80, () => playing = g.soundLoopInstance[0].isPlaying)
                .Play();
            Assert.False(playing);
        }

        // Guards spawnFlare's full-pool case: with every flare of the pool burning, A spends
        // nothing, as a flare never lit would never come back to its owner.
        [Fact]
        public void FlareIsNotSpentWhenThePoolIsFull()
        {
            var g = InPlay(true, GameType.Survival);
            int after = -1;
            g.At(40, () =>
                {
                    g.actionScene.initiateDusk();
                    for (int i = 0; i < 8; i++)
                    {
                        Flares(g).addFlare(new Vector2(100f, 100f), 0f, PlayerIndex.Two);
                    }
                })
                .Tap(41, TestGame.Buttons.A)
                .At(60, () => after = P1(g).curFlaresAvailable)
                .Play();
            Assert.Equal(2, after);
        }

        // Guards EnemyOne.peekPositionAhead, the point CollisionManager tests against barriers:
        // it is where five of the enemy's own moves take it.
        [Fact]
        public void LookAheadIsWhereTheEnemyMovesTo()
        {
            var g = InPlay(true, GameType.Defense);
            bool found = false;
            Vector2 from = Vector2.Zero, ahead = Vector2.Zero, to = Vector2.Zero;
            EnemyOneManager enemies = null;
            g.At(30, () =>
                {
                    enemies = (EnemyOneManager)g.Services.GetService(typeof(EnemyOneManager));
                    enemies.addNewEnemy(1, false);
                })
                .At(120, () =>
                {
                    EnemyOne e = enemies.AllObjects.FirstOrDefault(x => x.exists && x.life > 0 && !x.isStuck && !x.isBossEnemy);
                    found = e != null;
                    if (found)
                    {
                        from = e.position;
                        ahead = e.peekPositionAhead(5);
                        MethodInfo move = typeof(EnemyOne).GetMethod("MoveEnemy", BindingFlags.Instance | BindingFlags.NonPublic);
                        for (int i = 0; i < 5; i++)
                        {
                            move.Invoke(e, null);
                        }
                        to = e.position;
                    }
                })
                .Play();
            Assert.True(found);
            Assert.True(Vector2.Distance(from, to) > 1f);
            Assert.True(Vector2.Distance(ahead, to) < 0.01f, $"look-ahead {ahead}, moved to {to}");
        }

        // Guards the barrier upgrade's price: an upgrade whose path check runs over several
        // updates (a wall makes the way to the exit long) is refused if the player no longer has
        // BARRIERUPGRADECOST when the check ends; money does not go below zero.
        [Fact]
        public void UpgradeIsRefusedWithoutTheUpgradeCost()
        {
            var g = InPlay(true, GameType.Defense);
            Barrier barrier = null;
            bool checking = false;
            float money = -1f;
            int type = -1;
            g.At(40, () =>
                {
                    for (int x = 1; x < 32; x++)
                    {
                        g.actionScene.map.setTileClear(new MapLocation(x, 8), false);
                    }
                    P1(g).money = 5000f;
                    g.SetAxis(4, 32767);
                })
                .At(45, () => barrier = OwnBarrierUnderCursor(g))
                .At(50, () => g.SetButton(TestGame.Buttons.A, true))
                .At(52, () =>
                {
                    checking = (bool)Field(typeof(Player), "pathfindingInProgress").GetValue(P1(g));
                    P1(g).money = 1000f;
                    g.SetButton(TestGame.Buttons.A, false);
                })
                .At(120, () => { money = P1(g).money; type = barrier.type; })
                .Play();
            Assert.True(checking, "the path check should still be running after the press");
            Assert.Equal(1000f, money);
            Assert.Equal(0, type);
        }

        // Guards upgradeBarrier's refusals: an upgrade refused at once (here a forcefield next to
        // it in survival) leaves the barrier unmarked, so later path checks do not treat it as a
        // forcefield.
        [Fact]
        public void RefusedUpgradeLeavesTheBarrierUnmarked()
        {
            var g = InPlay(true, GameType.Survival);
            Barrier barrier = null;
            bool marked = true;
            int type = -1;
            g.At(40, () => { P1(g).money = 5000f; g.SetAxis(4, 32767); })
                .At(45, () =>
                {
                    barrier = OwnBarrierUnderCursor(g);
                    Barriers(g).addBarrier(barrier.position + new Vector2(40f, 0f), 0f, PlayerIndex.One, false, 1, true);
                })
                .Tap(50, TestGame.Buttons.A)
                .At(70, () => { marked = barrier.checkingUpgradeToForcefield; type = barrier.type; })
                .Play();
            Assert.Equal(0, type);
            Assert.False(marked);
        }

        // Guards addNewLight's full pool: with every light in use, the players' lights and a
        // flare get none, and the sun keeps its place and range, also after the flare burns out.
        [Fact]
        public void FullLightPoolLeavesTheSunAlone()
        {
            TestGame g = null;
            LightEngine lights = null;
            g = InPlay(true, GameType.Survival, () =>
            {
                lights = (LightEngine)g.Services.GetService(typeof(LightEngine));
                for (int i = 0; i < lights.AllObjects.Count; i++)
                {
                    lights.addNewLight(Color.Black, 1f, Vector2.Zero);
                }
            });
            LightSource sun = null;
            Vector2 litPosition = Vector2.Zero, outPosition = Vector2.Zero;
            float litRange = -1f, outRange = -1f;
            bool outExists = false;
            g.At(40, () =>
                {
                    sun = lights.AllObjects[(int)Field(typeof(ActionScene), "sunLightIndex").GetValue(g.actionScene)];
                    Flares(g).addFlare(new Vector2(100f, 100f), 0f, PlayerIndex.One);
                })
                .At(50, () =>
                {
                    litPosition = sun.position;
                    litRange = sun.range;
                    Flares(g).AllObjects.First(f => f.exists).life = 1;
                })
                .At(51, () => { outPosition = sun.position; outRange = sun.range; outExists = sun.exists; })
                .Play();
            var centre = new Vector2(g.Width / 2f, g.Height / 2f);
            Assert.Equal(centre, litPosition);
            Assert.Equal(50000f, litRange);
            Assert.True(outExists);
            Assert.Equal(centre, outPosition);
            Assert.Equal(50000f, outRange);
        }
    }
}
