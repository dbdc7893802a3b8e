using Xunit;

namespace SolnoVo.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void PadAfterKeyboard()
        {
            var g = new TestGame();
            bool inChoose = false, connected = false;
            g.Tap(10, TestGame.Buttons.A).At(40, () => { inChoose = g.activeScene == g.choosePlayersScene; connected = Microsoft.Xna.Framework.Input.GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One).IsConnected; }).Play();
            Assert.True(inChoose && connected);
        }

        [Fact]
        public void PadAOpensChoosePlayers()
        {
            var g = new TestGame();
            bool inChoose = false;
            g.Tap(10, TestGame.Buttons.A).At(40, () => inChoose = g.activeScene == g.choosePlayersScene).Play();
            Assert.True(inChoose);
        }

        [Fact]
        public void EnterOpensChoosePlayers()
        {
            var g = new TestGame(false);
            bool inChoose = false;
            g.Key(10, TestGame.KeyEnter).At(40, () => inChoose = g.activeScene == g.choosePlayersScene).Play();
            Assert.True(inChoose);
        }
    }
}
