/*
 * Runs the bloom pass on a known frame at update 5. It clears the back buffer to dark grey, draws
 * one grey square, copies the buffer, runs the bloom, and copies the buffer again. The asserts
 * then compare two pixels between the copies.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace SolnoVo.Tests
{
    public class BloomTests
    {
        // Guards the bloom: Game1's BloomComponent, with the settings Game1 gives it, brightens the
        // frame drawn so far where it was bright, and leaves a part darker than the threshold and
        // far from any bright one as it was.
        [Fact]
        public void BloomBrightensWhereTheFrameWasBright()
        {
            var g = new TestGame(false);
            Color[] before = null, after = null;
            int width = 0;
            g.At(5, () =>
            {
                GraphicsDevice device = g.GraphicsDevice;
                width = device.PresentationParameters.BackBufferWidth;
                int height = device.PresentationParameters.BackBufferHeight;
                using (SpriteBatch batch = new SpriteBatch(device))
                using (Texture2D white = new Texture2D(device, 1, 1))
                {
                    white.SetData(new[] { Color.White });
                    device.SetRenderTarget(null);
                    device.Clear(new Color(40, 40, 40));
                    batch.Begin();
                    // The square covers x and y from 100 to 299, so pixel (200, 200) is at its
                    // centre.
                    batch.Draw(white, new Rectangle(100, 100, 200, 200), new Color(150, 150, 150));
                    batch.End();
                }
                before = new Color[width * height];
                device.GetBackBufferData(before);
                // The bloom is a non-public instance field of Game1, so reflection reaches it. If
                // the field is renamed, GetField returns null and the test throws here.
                BloomComponent bloom = (BloomComponent)typeof(Game1).GetField("bloom", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g);
                bloom.DrawBloom(new GameTime());
                after = new Color[width * height];
                device.GetBackBufferData(after);
            }).Play();

            // Indexes are row * width + column. The far pixel (1000, 600) needs a back buffer at
            // least 1001 wide and 601 tall.
            Color brightBefore = before[200 * width + 200], brightAfter = after[200 * width + 200];
            Color darkBefore = before[600 * width + 1000], darkAfter = after[600 * width + 1000];
            // Each channel must rise by more than 20, while the dark pixel may change by at most 2
            // per channel.
            Assert.True(brightAfter.R > brightBefore.R + 20 && brightAfter.G > brightBefore.G + 20 && brightAfter.B > brightBefore.B + 20,
                "bright part " + brightBefore + " -> " + brightAfter);
            Assert.True(Math.Abs(darkAfter.R - darkBefore.R) <= 2 && Math.Abs(darkAfter.G - darkBefore.G) <= 2 && Math.Abs(darkAfter.B - darkBefore.B) <= 2,
                "dark part " + darkBefore + " -> " + darkAfter);
        }
    }
}
