/*
 * Pairs a SoundEffect with a cooldown counted in Update calls; Update lowers curCooldown by one
 * until it reaches 0. curCooldown starts at 0, and nothing here sets it from defaultCooldown.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace SolnoVo
{
    public class SoundEffectContainer
    {
        public SoundEffect sound;
        public int defaultCooldown;
        public int curCooldown;

        public SoundEffectContainer(int InputDefaultCooldown)
        {
            defaultCooldown = InputDefaultCooldown;
        }

        public void Update()
        {
            if (curCooldown > 0)
            {
                curCooldown--;
            }
        }


    }
}
