using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// A class for displaying multiple frames of animation.
	/// </summary>
	public class aedAnimatedImage : aedWidget
	{
		private aedImageBank	images;

		private short			currentFrame = 0;

		private aedTimer		timer;

		private bool			autoAnimate = false;
		#region Public properties
		/// <summary>
		/// Whether to automatically animate the frames.
		/// </summary>
		public bool AutoAnimate
		{
			get { return autoAnimate; }
			set
			{
				// The check runs before the value is looked at, so even switching animation off
				// throws if no frames are loaded.
				if ( images == null || images.Size <= 0 )
				{
					throw new IndexOutOfRangeException( "You tried to start the animated image timer before loading images." );
				}

				autoAnimate = value;
				// Any running timer is dropped first, so toggling twice never leaves two timers
				// ticking timerTick.
				killTimer();

				if ( value )
				{
					this.timer = new aedTimer();

					// set to 4 fps
					timer.AlarmTime = 1000 / 4;
					timer.TimerAlarm += new aedEventHandler(timerTick);
					timer.Start();
				}
			}
		}

		/// <summary>
		/// The current visible frame of animation.
		/// </summary>
		public short CurrentFrame
		{
			get { return currentFrame; }
			set
			{
				currentFrame = value;

				// Out-of-range values wrap at both ends. With Size 5, setting 5 gives 0 and
				// setting -1 gives 4. This needs an image bank to be set.
				if ( currentFrame >= images.Size )
				{
					currentFrame = 0;
				}
				else if ( currentFrame < 0 )
				{
					currentFrame = Utils.GetShort( images.Size - 1 );
				}

				RenderState = true;
				
				aedApplication.Log.LogMessage( aedLogMessageType.Debug, 
					String.Format( "Animated image on frame {0} of {1} ... ", currentFrame + 1, images.Size ) );
			}
		}

		/// <summary>
		/// The images (frames) to animate.
		/// </summary>
		public aedImageBank ImageBank
		{
			get { return images; }
			set { this.images = value; }
		}
		#endregion

		#region constructors and destructors
		/// <summary>
		/// The default constructor...
		/// </summary>
		public aedAnimatedImage()
		{
		}
		#endregion

		#region public functions and methods
		/// <summary>
		/// Renders the animated image to its surface...
		/// </summary>
		public override void Render()
		{
			Sdl.SDL_Rect rect	= Utils.GetRectFromSurface( sdlSurfaceObject );
			IntPtr frame		= images.GetImage( currentFrame ).Surface;

			if ( frame != IntPtr.Zero )
			{
				Sdl.SDL_Rect imgRect = Utils.GetRectFromSurface( images.GetImage( currentFrame ).SurfaceObject );

				// clip to show center...
				if ( imgRect.w < rect.w )
				{
					// This centres a narrow image inside the widget. Widget width 100 and image
					// width 60 give an offset of 50 - 30 = 20 and a blit width of 60.
					rect.x = Utils.GetShort( rect.x + ( rect.w / 2 - imgRect.w / 2 ) );
					rect.w = imgRect.w;
				}
				else
				{
					// This crops a wide image to its middle. Image width 160 and widget width 100
					// give a source x of 80 - 50 = 30, so columns 30 to 129 are shown.
					imgRect.x = Utils.GetShort( imgRect.w / 2 - rect.w / 2 );
					imgRect.w = rect.w;
				}

				// clip to show middle...
				if ( imgRect.h < rect.h )
				{
					rect.y = Utils.GetShort( rect.y + ( rect.h / 2 - imgRect.h / 2 ) );
					rect.h = imgRect.h;
				}
				else
				{
					imgRect.y = Utils.GetShort( imgRect.h / 2 - rect.h / 2 );
					imgRect.h = rect.h;
				}

				// Alpha is applied to the frame before every blit so that changes to AlphaValue
				// show up.
				Sdl.SDL_SetAlpha( frame, Sdl.SDL_SRCALPHA | Sdl.SDL_RLEACCEL, AlphaValue );
				Sdl.SDL_BlitSurface( frame, ref imgRect, sdlSurface, ref rect );
			}
		}

		/// <summary>
		/// Forward one frame.  But wrap around.
		/// </summary>
		/// <returns>The current frame.</returns>
		public short NextFrame()
		{
			// This goes through the property so that wrapping and the redraw flag apply.
			CurrentFrame = (short) ( CurrentFrame + 1 );
			return CurrentFrame;
		}

		/// <summary>
		/// Previous frame.  But wrap around.
		/// </summary>
		/// <returns>The current frame.</returns>
		public short PreviousFrame()
		{
			CurrentFrame = (short) ( CurrentFrame - 1 );
			return CurrentFrame;
		}

		/// <summary>
		/// Wind back to the first frame.
		/// </summary>
		public void Rewind()
		{
			CurrentFrame = 0;
		}

		/// <summary>
		/// Fast forward to the last frame.
		/// </summary>
		/// <returns>Last frame number.</returns>
		public short FastForward()
		{
			CurrentFrame = (short) ( images.Size - 1 );
			return CurrentFrame;
		}

		/// <summary>
		/// Called by the timer on every tick...
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void timerTick(Object sender, aedEventArgs args)
		{
			aedApplication.Log.LogMessage( aedLogMessageType.Debug, "aedAnimatedImage timer tick!" );

			NextFrame();
		}

		/// <summary>
		/// destroys the timer properly
		/// </summary>
		private void killTimer()
		{
			if ( timer != null )
			{
				timer.Stop();
				// A new delegate to the same method and instance compares equal, so this removes
				// the handler added in AutoAnimate.
				timer.TimerAlarm -= new aedEventHandler(timerTick);
				timer.Dispose();
				timer = null;
			}
		}
		#endregion

		#region protected functions

		/// <summary>
		/// IDisposable destructor
		/// </summary>
		/// <param name="isDisposing"></param>
		protected override void Dispose(bool isDisposing)
		{
			if ( isDisposing )
			{
				killTimer();
				
				if ( images != null )
				{
					images.Dispose();
					images = null;
				}
			}

			base.Dispose (isDisposing);
		}
		#endregion
	}
}
