using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using SolnoVo.Core;
using Xunit;

namespace SolnoVo.Tests
{
    /// <summary>
    /// The trial rules and the buy screen (issue 3), through the real StartScene and Game1's
    /// input handling, with the GamerServices stand-in.
    /// </summary>
    public class TrialTests
    {
        // Guards the trial rule: unpaid, "Play Survival" is refused with its message and the menu offers "Buy Game".
        [Fact]
        public void TrialRefusesSurvivalAndOffersBuy()
        {
            var g = new TestGame();
            bool stayed = false;
            int message = 0;
            string[] items = null;
            g.Tap(10, TestGame.Buttons.DPadDown).Tap(25, TestGame.Buttons.A) // Play Survival
             .At(35, () => { stayed = g.activeScene == g.startScene; message = Counter(g, "trialSurvivalError"); items = MenuItems(g); })
             .Play();
            Assert.True(stayed);
            Assert.True(message > 0);
            Assert.Contains("Buy Game", items);
        }

        // Guards the trial rule once paid: the menu drops "Buy Game" and "Play Survival" opens the player choice.
        [Fact]
        public void PaidDropsBuyAndStartsSurvival()
        {
            var g = new TestGame();
            bool inChoose = false;
            string[] items = null;
            try
            {
                g.At(5, () => Guide.IsTrialMode = false)
                 .At(8, () => items = MenuItems(g))
                 .Tap(10, TestGame.Buttons.DPadDown).Tap(25, TestGame.Buttons.A) // Play Survival
                 .At(35, () => inChoose = g.activeScene == g.choosePlayersScene)
                 .Play();
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            Assert.DoesNotContain("Buy Game", items);
            Assert.True(inChoose);
        }

        // Guards the buy screen: the marketplace refuses (nobody signed in) and Game1 shows its "Sign in..." message.
        [Fact]
        public void BuyScreenShowsSignInMessage()
        {
            var g = new TestGame();
            bool onBuy = false;
            int message = 0;
            g.Tap(10, TestGame.Buttons.DPadUp).Tap(25, TestGame.Buttons.A) // up from the top wraps to "Buy Game"
             .Tap(55, TestGame.Buttons.A)                                   // buy
             .At(65, () => { onBuy = g.activeScene == g.buyScene; message = Counter(g, "liveError"); })
             .Play();
            Assert.True(onBuy);
            Assert.True(message > 0);
        }

        /// <summary>A message's countdown in Game1; the message is drawn while it is above 0.</summary>
        static int Counter(Game1 g, string name)
        {
            return (int)typeof(Game1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g);
        }

        /// <summary>The entries the start menu shows.</summary>
        static string[] MenuItems(Game1 g)
        {
            object menu = typeof(StartScene).GetField("menu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g.startScene);
            return (string[])typeof(TextMenuComponent).GetField("TextToDraw", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
        }
    }
}
