/*
 * Wraps one SoundEffectInstance with its own playing and paused flags, so Play resumes a paused
 * sound instead of restarting it, Stop acts only on a playing or paused sound, and Pause acts only
 * on a playing one. The sound field must be assigned before any of these are called. A cooldown
 * counter is carried alongside.
 */
namespace SolnoVo
{
    public class SoundInstanceContainer
    {
        public Microsoft.Xna.Framework.Audio.SoundEffectInstance sound;
        public int defaultCooldown;
        public int curCooldown;
        public bool isPlaying;
        public bool isPaused;

        public SoundInstanceContainer(int InputDefaultCooldown)
        {
            // Only the default is stored; curCooldown starts at zero.
            defaultCooldown = InputDefaultCooldown;
        }

        public void Update()
        {
            // Counts down once per Update and stops at zero; nothing sets curCooldown.
            if (curCooldown > 0)
            {
                curCooldown--;
            }
        }

        public void Play()
        {
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;
            // A paused instance resumes where it left off; otherwise playback starts from the
            // beginning.
            if (isPaused)
            {
                sound.Resume();
            }
            else
            {
                sound.Play();
            }
            isPaused = false;
        }
        public void Stop()
        {
            if (!isPlaying && !isPaused)
            {
                return;
            }
            isPlaying = false;
            isPaused = false;
            sound.Stop();
        }

        public void Pause()
        {
            if (!isPlaying)
            {
                return;
            }
            isPlaying = false;
            isPaused = true;
            sound.Pause();
        }
    }
}
