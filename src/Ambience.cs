/*
 * Plays the game's ambient sound, one step per Update call, and cross-fades between night and day.
 * A looping night sound (soundLoopInstance[0]) is set against one-shot day clips (wind and
 * animals) that fire at random intervals. Update picks the night or day routine from
 * curPlayingType, then advances timeElapsed toward its cap of 3000; any value below the cap means
 * a fade is running. initiateDusk and initiateDawn restart that fade by setting timeElapsed to 1.
 * Three countdown fields fire a random clip from game.soundAmbience when they reach zero and then
 * re-arm. Stop, pause and resume use playingAmbience to skip repeated calls.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace SolnoVo
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class Ambience : GameComponent
    {
        Game1 game;
        public int curPlayingType = 2; //1 = night, otherwise day

        /// <summary>
        /// Number of Update steps since the last dusk or dawn began, capped at 3000. The start
        /// value of 3000 means no fade runs until a transition is started.
        /// </summary>
        public int timeElapsed = 3000;
        
        /// <summary>
        /// Steps left before the next wind clip plays; it counts down to zero, and at zero a clip
        /// plays and the count is re-armed.
        /// </summary>
        int nextWindSound = 0;

        int nextNightAnimalSound = 0;

        int nextDayAnimalSound = 0;

        /// <summary>
        /// Update sets this back to true on every step, so the stop and pause guards only skip
        /// repeat calls made before the next Update.
        /// </summary>
        public bool playingAmbience = true;

        /// <summary>
        /// Determines whether transition should be played
        /// </summary>

        bool playTransitionPeriod = false;

        public Ambience(Game curGame)
            : base(curGame)
        {
            game = (Game1)curGame;

            
            // The night countdown is left at zero here because updateNightSounds arms it on the
            // first night step, before it is read.
            nextDayAnimalSound = (int)Helper.RandomBetween(120.0f, 2000.0f);
            nextWindSound = (int)Helper.RandomBetween(120.0f, 5000.0f);
            
        }

        public void Reset()
        {
            nextDayAnimalSound = (int)Helper.RandomBetween(120.0f, 2000.0f);
            nextWindSound = (int)Helper.RandomBetween(120.0f, 5000.0f);
            timeElapsed = 3000;
            // Goes back to day with no fade, matching the constructor's start state.
            curPlayingType = 2;
            playTransitionPeriod = false;

            
            stopAllAmbience();
            
        }

        

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            playingAmbience = true;
            // The routine runs before timeElapsed is advanced, so the first step after a dusk or
            // dawn call sees timeElapsed == 1.
            if (curPlayingType == 1)
            {
                updateNightSounds();
                
            }
            else
            {
                updateDaySounds();
                
            }

            timeElapsed++;

            // Clamping at 3000 ends the fade: both routines skip their fade code once the value
            // reaches 3000.
            if (timeElapsed > 3000)
            {
                timeElapsed = 3000;
            }


            base.Update(gameTime);
        }

        /// <summary>
        /// Starts the transition to night
        /// </summary>
        public void initiateDusk()
        {
            playTransitionPeriod = true;
            // Setting 1 rather than 0 makes the next Update take the first-step branches in the
            // night and day routines.
            timeElapsed = 1;
            curPlayingType = 1;
        }

        /// <summary>
        /// Starts the transition to day
        /// </summary>
        public void initiateDawn()
        {
            
            playTransitionPeriod = true;
            timeElapsed = 1;
            curPlayingType = 2;



        }


        private void updateNightSounds()
        {
            
                float Volume = 1.0F;
                if (timeElapsed < 3000)
                {
                    //phase in a little
                    if (playTransitionPeriod == true)
                    {
                        float maxVolume = game.soundVolume;
                        // Day sounds fade out as the night loop fades in.
                        float timePeriod = timeElapsed / 3000.0F;

                        playRandomDaySounds(maxVolume * (1 - timePeriod));
                    }
                    else
                    {
                        // Day sounds keep playing, fading out, through the whole fade into night.
                        playRandomDaySounds(game.soundVolume * (1 - (timeElapsed / 3000.0F)));
                        
                    }


                    // Ramps the loop in linearly, from soundVolume/3000 on step 1 to 2999/3000 of
                    // soundVolume on step 2999. After that the loop keeps the last volume set.
                    Volume = game.soundVolume * (timeElapsed / 3000.0F);

                    



                    game.soundLoopInstance[0].sound.Volume = Volume;
                    
                }

                

                // The loop starts only on the first night step, at the near-zero volume just set,
                // so it fades in rather than cutting in.
                if (timeElapsed == 1)
                {
                    nextNightAnimalSound = (int)Helper.RandomBetween(120, 5000);
                    game.soundLoopInstance[0].Play();
                }

                playRandomNightSounds();
            
        }

        private void playRandomNightSounds()
        {
            if (nextNightAnimalSound > 0)
            {
                nextNightAnimalSound--;
            }

            if (nextNightAnimalSound == 0)
            {
                // (int) truncation of a value in [12, 21.9) picks one of indices 12 through 21 for
                // a night clip.
                SoundHelper.PlaySound(game.soundAmbience[(int)Helper.RandomBetween(12f, 21.9f)], game.soundVolume, 1f, 0.5f, Helper.RandomBetween(0.25f, 0.75f));
                nextNightAnimalSound = (int)Helper.RandomBetween(240.0f, 5000.0f);
            }
        }

        private void updateDaySounds()
        {
            float Volume = game.soundVolume;
            // On the first day step the loop is either held near full volume to fade out (dawn) or
            // stopped at once.
            if (timeElapsed == 1)
            {
                if (playTransitionPeriod == true)
                {
                    Volume = game.soundVolume * (1 - (timeElapsed / 3000.0F));
                    game.soundLoopInstance[0].sound.Volume = Volume;
                }
                else
                {
                    Volume = 0.0F;
                    game.soundLoopInstance[0].Stop();
                }
                
            }

            // This check comes before the fade block, so on step 2999 playTransitionPeriod is
            // already false and the loop volume is not written again.
            if (timeElapsed == 3000 - 1)
            {
                // Stopped on the last fade frame, when the fade has brought its volume near zero.
                // The dawn transition is then over.
                game.soundLoopInstance[0].Stop();
                playTransitionPeriod = false;
            }

            if (timeElapsed < 3000)
            {
                //phase out a little
                if (playTransitionPeriod == true)
                {
                    Volume = game.soundVolume * (1 - (timeElapsed / 3000.0F));
                    game.soundLoopInstance[0].sound.Volume = Volume;
                    // Night animal clips keep firing during the dawn fade, alongside the fading
                    // loop.
                    playRandomNightSounds();
                }

                // Day sounds fade in over the same period.
                Volume = game.soundVolume * (timeElapsed / 3000.0F);
                
            }

            if (timeElapsed == 1)
            {
                // Both day countdowns are re-armed at dawn, so the first day clips wait at least
                // 120 steps.
                nextWindSound = (int)Helper.RandomBetween(120.0f, 5000.0f);
                nextDayAnimalSound = (int)Helper.RandomBetween(120.0f, 2000.0f);
            }

            playRandomDaySounds(Volume);
            
            
        }

        private void playRandomDaySounds(float volume)
        {
            if (nextDayAnimalSound > 0)
            {
                nextDayAnimalSound--;
            }

            if (nextDayAnimalSound == 0)
            {
                SoundHelper.PlaySound(game.soundAmbience[(int)Helper.RandomBetween(5.0f, 11.9f)], volume, 1.0F, 0.5F, Helper.RandomBetween(0.25f, 0.75f));
                nextDayAnimalSound = (int)Helper.RandomBetween(240.0f, 2000.0f);
            }

            if (nextWindSound > 0)
            {
                nextWindSound--;
            }

            if (nextWindSound == 0)
            {
                SoundHelper.PlaySound(game.soundAmbience[(int)Helper.RandomBetween(0.0f, 4.9f)], volume, 0.25f, 0.5f, Helper.RandomBetween(0.25f, 0.75f));
                nextWindSound = (int)Helper.RandomBetween(240.0f, 5000.0f);
            }
        }


        public void stopAllAmbience()
        {
            if (playingAmbience == false)
            {
                return;
            }

            playingAmbience = false;
            game.soundLoopInstance[0].Stop();
        }

        public void pauseAllAmbience()
        {
            if (playingAmbience == false)
            {
                return;
            }
            playingAmbience = false;
            game.soundLoopInstance[0].Pause();
        }

        public void resumeAllAmbience()
        {
            if (playingAmbience == true)
            {
                return;
            }

            playingAmbience = true;
            // The loop is audible only at night or during a dawn fade. In full day it was stopped,
            // so resuming it then would wrongly bring night sound back.
            if (curPlayingType == 1 || (curPlayingType == 2 && playTransitionPeriod == true))
            {
                
                game.soundLoopInstance[0].Play();
            }
            
        }
       
    }
}
