namespace SolnoVo
{
    /// <summary>
    /// One look for the BloomComponent: how bright a pixel must be to glow, how far the glow
    /// spreads, and how strongly the glow and the original frame are combined.
    /// </summary>
    public class BloomSettings
    {
        #region Fields

        // Name of a preset, for display.
        public readonly string Name;

        // Brightness, 0 to 1, subtracted from every pixel before the blur. Only what is brighter
        // than this glows; 0 makes the whole frame glow.
        public readonly float BloomThreshold;

        // Glow spread in pixels of the half-size bright image. The image is halved until its
        // texels are at least twice this large, then scaled back up.
        public readonly float BlurAmount;

        // Strength of the glow added over the frame. Values above 1 add the glow more than once.
        public readonly float BloomIntensity;

        // Strength of the original frame under the glow, 0 to 1.
        public readonly float BaseIntensity;

        #endregion

        public BloomSettings(string name, float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
        }

        /// <summary>
        /// Ready-made looks. Game1 uses index 0.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            //                Name       Thresh  Blur  Bloom  Base
            new BloomSettings("Default", 0.25f,  4,    1.25f, 1),
            new BloomSettings("Soft",    0,      3,    1,     1),
            new BloomSettings("Blurry",  0,      2,    1,     0.1f),
            new BloomSettings("Subtle",  0.5f,   2,    1,     1),
        };
    }
}
