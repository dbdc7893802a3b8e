using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace SolnoVo
{
    /// <summary>
    /// Plays a container's sound unless its cooldown is still running; each play reloads the
    /// cooldown. Pan is given from 0 (left) to 1 (right) with 0.5 the centre.
    /// </summary>
    public static class SoundHelper
    {
        public static void PlaySound(SoundEffectContainer container, float masterVolume)
        {
            PlaySound(container, masterVolume, 1f, 0f, 0.5f);
        }

        public static void PlaySound(SoundEffectContainer container, float masterVolume, float volume, float pitch, float pan)
        {
            if (container.sound == null || container.curCooldown > 0)
            {
                return;
            }
            container.curCooldown = container.defaultCooldown;
            container.sound.Play(MathHelper.Clamp(masterVolume * volume, 0f, 1f), pitch, pan * 2f - 1f);
        }
    }
}
