/*
 * Times gamepad vibration: RumblePad starts one pad's motors and records the start tick and a
 * duration in milliseconds, and each Update zeroes all four pads once that duration has passed.
 * One timer is shared by every pad, and Dispose also zeroes all four.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SolnoVo.Core
{
	public class SimpleRumblePad : GameComponent
	{
		private int time;
		private int lastTickCount;
	
		public SimpleRumblePad( Game game ) : base( game )
		{

		}
	
		/// <summary>
		/// Allows the game component to update itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		public override void Update( GameTime gameTime )
		{
			if ( time > 0 )
			{
				int elapsed = ( Environment.TickCount - lastTickCount );
				if ( elapsed >= time )
				{
					time = 0;
					GamePad.SetVibration( PlayerIndex.One, 0f, 0f );
					GamePad.SetVibration( PlayerIndex.Two, 0f, 0f );
					GamePad.SetVibration( PlayerIndex.Three, 0f, 0f );
					GamePad.SetVibration( PlayerIndex.Four, 0f, 0f );
				}
			}
			base.Update( gameTime );
		}

    protected override void Dispose(bool disposing)
    {
      GamePad.SetVibration(PlayerIndex.One, 0f, 0f);
      GamePad.SetVibration(PlayerIndex.Two, 0f, 0f);
      GamePad.SetVibration(PlayerIndex.Three, 0f, 0f);
      GamePad.SetVibration(PlayerIndex.Four, 0f, 0f);
      base.Dispose(disposing);
    }


		/// <summary>
		/// Each call restarts the shared timer, so RumblePad(One, 500, ...) at 0 ms followed by
		/// RumblePad(Two, 200, ...) at 100 ms stops both pads at 300 ms.
		/// </summary>
		public void RumblePad( PlayerIndex playerIndex, int Time, float LeftMotor, float RightMotor )
		{
			lastTickCount = Environment.TickCount;
			time = Time;
			GamePad.SetVibration( playerIndex, LeftMotor, RightMotor );
		}

		public void Stop( PlayerIndex playerIndex )
		{
			GamePad.SetVibration( playerIndex, 0f, 0f );
		}
	}
	
}
