using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Summary description for Slider.
	/// </summary>
	public class aedSlider : aedWidget
	{
		#region Properties
		
		/// <summary>
		/// This slider can either be vertically or horizontally oriented
		/// </summary>
		public aedOrientation Orientation
		{
			get { return orientation; }
			set
			{
				if(value != orientation)
				{
					orientation = value;
					RenderState = true;
				}
			}
		}

		/// <summary>
		/// Value of the slider
		/// </summary>
		public uint Value
		{
			get { return barvalue; }
			set
			{
				// Values outside min..max are ignored without clamping, and no event is raised.
				if(value >= min && value <= max)
				{
					barvalue = value;
					RenderState = true;
					RaiseEvent(aedEvents.ValueChanged, this, null);
				}
			}
		}

		/// <summary>
		/// Usually the value is increased by 1, doing a Large Change on the slider
		/// will change the value by BigChange instead
		/// </summary>
		public uint BigChange
		{
			get { return bigchange; }
			set
			{ 
				// BigChange may not exceed the width of the range. With the default 0..10 anything
				// above 10 is ignored.
				if(value > max - min)
				{
					return;
				}

				bigchange = value;
			}
		}

		/// <summary>
		/// Maximum value that the slider is capable of taking on
		/// </summary>
		public uint Max
		{
			get { return max; }
		}

		/// <summary>
		/// Minimum value that the slider is capable of taking on
		/// </summary>
		public uint Min
		{
			get { return min; }
		}

		#endregion

		#region Local Variables

		protected bool isDragging;
		protected uint min;
		protected uint barvalue;
		/// <summary>
		/// The default range is 0..10 with a big step of 2.
		/// </summary>
		protected uint max = 10;
		protected uint bigchange = 2;
		/// <summary>
		/// The number of pixels reserved at each end of the track. It is 0 for a plain slider, and
		/// the scroll bar sets it to 18 for its arrow buttons.
		/// </summary>
		protected Int16 elevatorButtonAdjustmentSize;	// <-- for subclasses
		protected aedOrientation orientation;

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public aedSlider(aedOrientation orient)
		{
			canFocus = true;
			orientation = orient;
		}

		#endregion

		#region Functions

		/// <summary>
		/// Move the mouse
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="dx"></param>
		/// <param name="dy"></param>
		public override void WM_MouseMove(short x, short y, short dx, short dy)
		{
			// Leaving the control ends any drag.
			if(GetScreenPosition().IsPointIn(x, y) == false)
			{
				isDragging = false;
				return;
			}

			// While dragging, moving within the elevator itself changes nothing. Only positions
			// outside it update the value.
			if(isDragging && getElevatorRect(true).IsPointIn(x, y) == false)
			{
				Int16 ElevatorSize = 0;
				float value	= 0f;
				aedRect slideOn = GetScreenPosition().Clone();

				if(orientation == aedOrientation.Vertical)
				{
					// The track excludes the reserved end areas.
					slideOn.Y += elevatorButtonAdjustmentSize;
					slideOn.Height -= Utils.GetShort(elevatorButtonAdjustmentSize * 2);
					ElevatorSize = getElevatorRect().Height;

					int val	= y - slideOn.Y;
					// Positions within one elevator length of either end snap to 0 or to 1. For
					// example, with a track of 100 and an elevator of 10, an offset of 5 gives 0
					// and an offset of 95 gives 1.
					if(val < ElevatorSize)
					{
						val	= 0;
					}
					if(val > slideOn.Height - ElevatorSize)
					{
						val	= slideOn.Height;
					}
					value = (float)val / (float) slideOn.Height;
				}
				else
				{
					slideOn.X += elevatorButtonAdjustmentSize;
					slideOn.Width -= Utils.GetShort(elevatorButtonAdjustmentSize * 2);
					ElevatorSize = getElevatorRect().Width;

					int val	= x - slideOn.X;
					if(val < ElevatorSize)
					{
						val	= 0;
					}
					if(val > slideOn.Width - ElevatorSize)
					{
						val	= slideOn.Width;
					}
					value = (float)val / (float) slideOn.Width;
				}

				aedApplication.Log.LogMessage(aedLogMessageType.Debug, "Slider dragged to " + value + "% , new value is " + (uint)(min + value * (max - min)));
				// The fraction maps onto the range and is truncated: min 0, max 10 and 0.47 give
				// 4. Going through Value applies the range check and raises the event.
				Value = (uint)(min + (value * (max - min)));
				RenderState = true;
			}
		}
		
		/// <summary>
		/// Left Button Up Handler
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public override void WM_LButtonUp(Int16 x, Int16 y)
		{
			isDragging = false;
		}

		/// <summary>
		/// Left Button Down Handler
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public override void WM_LButtonDown(Int16 x, Int16 y)
		{
			// Mouse coordinates are screen based, so the elevator rectangle is taken in screen
			// coordinates for hit testing.
			aedRect elevatorRect = getElevatorRect(true);

			if(elevatorRect.IsPointIn(x, y))
			{
				isDragging = true;
			}

			// We need to see where the slider was clicked and what to do about it
			if(orientation == aedOrientation.Vertical)
			{
				// A click before the elevator steps down by BigChange, and a click after it steps
				// up. A click on the elevator only starts a drag.
				if(y < elevatorRect.Y)
				{
					decrementValue(true);
				}
				else if(y > elevatorRect.Bottom)
				{
					incrementValue(true);
				}
			}
			else
			{
				if(x < elevatorRect.X)
				{
					decrementValue(true);
				}
				else if(x > elevatorRect.Right)
				{
					incrementValue(true);
				}
			}

			RenderState = true;
		}

		/// <summary>
		/// Render
		/// </summary>
		public override void Render()
		{		
			Sdl.SDL_Rect sliderRect = Utils.GetRectFromSurface(sdlSurfaceObject);			
			// w and h are the last pixel indices, used for the border, and the bar fill is inset 1
			// px inside it.
			Int16 h = Utils.GetShort(sliderRect.h - 1);						
			Int16 w = Utils.GetShort(sliderRect.w - 1);										
			sliderRect = new Sdl.SDL_Rect(1, 1, Utils.GetShort(sliderRect.w - 2), Utils.GetShort(sliderRect.h - 2));

			// Draw the slider's bar			
			if(orientation == aedOrientation.Vertical)
			{
				DrawLibs.HorizontalGradient(sdlSurface, sliderRect, 
					theme.ColorButtonPushed1, theme.ColorButtonPushed2, AlphaValue);
			}				
			else
			{				
				DrawLibs.VerticalGradient(sdlSurface, sliderRect, 
					theme.ColorButtonPushed1, theme.ColorButtonPushed2, AlphaValue);
			}
						
			// Draw the slider's elevator		
			sliderRect = getElevatorRect().GetSDLRect();	
			// Without the screen offset, because drawing happens in the widget's own surface
			// coordinates.
			DrawLibs.VerticalGradient(sdlSurface, sliderRect, 
							theme.ColorSliderGradientTop, theme.ColorSliderGradientBottom, AlphaValue);
			
			// Draw a border around the slider
			aedColor draw = aedColor.Black.Clone();
			// The border is black, with its alpha derived from the widget's alpha.
			draw.Alpha = Utils.ProcessAlpha(AlphaValue, 60);
												
			DrawLibs.SurfaceLock(sdlSurface);	
			DrawLibs.DrawRect(sdlSurface, 0, 0, w, h, draw);						
			DrawLibs.SurfaceUnlock(sdlSurface);
		}

		/// <summary>
		/// Called when we need to +/-
		/// </summary>
		/// <param name="whichChange"></param>
		protected void incrementValue(bool useBigChange)
		{
			// The value steps by bigchange or by 1 and is clamped at max. For example, 9 plus 2
			// with max 10 gives 10. The event is raised even when the value was already at max.
			int val	= Utils.GetInt(barvalue + (useBigChange == true ? bigchange : 1));
			barvalue = Utils.GetUInt(val > max ? (int)max : val);
			RenderState = true;

			// Notify any event handlers that we've changed
			RaiseEvent(aedEvents.ValueChanged, this, null);
		}

		/// <summary>
		/// Called when we need to +/-
		/// </summary>
		/// <param name="whichChange"></param>
		protected void decrementValue(bool useBigChange)
		{
			// Results below min are clamped to min; for example, 3 minus 2 with min 2 gives 2. The
			// event is raised even without a change.
			int val	= Utils.GetInt(barvalue - (useBigChange == true ? bigchange : 1));
			barvalue = Utils.GetUInt(val < min ? (int)min : val);
			RenderState = true;

			// Notify any event handlers that we've changed
			RaiseEvent(aedEvents.ValueChanged, this, null);
		}
		
		/// <summary>
		/// Where do we need to draw the slider's elevator?
		/// </summary>
		/// <returns></returns>
		protected aedRect getElevatorRect()
		{
			return getElevatorRect(false);
		}

		/// <summary>
		/// Where do we need to draw the slider's elevator?
		/// </summary>
		/// <param name="adjustForScreenLocation">Whether or not to use the control's screen position as the origin</param>
		/// <returns></returns>
		protected aedRect getElevatorRect(bool adjustForScreenLocation)
		{
			Sdl.SDL_Rect elevRect = GetScreenPosition().GetSDLRect();
			Int16 size = Utils.GetShort(orientation == aedOrientation.Vertical ? elevRect.h : elevRect.w);
			// The usable track is split into one slot per value, with a minimum of 5 px. For
			// example, a length of 200 with 18 reserved and range 0..10 gives 164 / 11 = 14.
			Int16 elevSize = Utils.GetShort((size - elevatorButtonAdjustmentSize * 2) / (max - min + 1));
			
			if(elevSize < 5)
			{
				elevSize = 5;
			}

			// Gives the value's position in the range as a fraction from 0 to 1. SetRange keeps
			// max above min, so the divisor is never zero.
			double cur = (double)(barvalue - min) / (double)(max - min);

			// Continuing the example with a value of 5: 18 + ceil(164 × 0.5) = 100. Centring then
			// gives 93, kept within 18..168.
			Int16 loc = Utils.GetShort(elevatorButtonAdjustmentSize + Math.Ceiling((size - elevatorButtonAdjustmentSize * 2) * cur));
			Int16 maxloc = Utils.GetShort(size - elevatorButtonAdjustmentSize - elevSize);

			loc -= Utils.GetShort(elevSize / 2);
			if(loc < elevatorButtonAdjustmentSize)
			{
				loc	= elevatorButtonAdjustmentSize;
			}

			if(loc > maxloc)
			{
				loc	= maxloc;
			}

			// The size and position of the "slider" that we'll actually drag up and down or left to right
			if(orientation == aedOrientation.Vertical)
			{
				// Inset 1 px across the bar so the elevator sits inside the border.
				elevRect.x = 1;
				elevRect.w -= 2;
				elevRect.h = elevSize;
				elevRect.y = loc;
			}
			else
			{
				elevRect.y = 1;
				elevRect.h -= 2;
				elevRect.w = elevSize;
				elevRect.x = loc;
			}

			// Hit tests need screen coordinates, while Render uses the local rectangle.
			if(adjustForScreenLocation)
			{
				elevRect.x += Utils.GetShort(GetScreenPosition().X);
				elevRect.y += Utils.GetShort(GetScreenPosition().Y);
			}

			return new aedRect(elevRect);
		}

		/// <summary>
		/// Set the range of values that this slider can take on
		/// </summary>
		/// <param name="minval"></param>
		/// <param name="maxval"></param>
		public void SetRange(uint minval, uint maxval)
		{ 
			// Equal or reversed bounds are rejected, which keeps max above min.
			if(minval >= maxval)
			{
				return;
			}

			min = minval;
			max = maxval;
		
			// Only a value outside the new range is reset, to min, and only then is the event
			// raised.
			if(barvalue < min || barvalue > max)
			{
				barvalue = min;
				RaiseEvent(aedEvents.ValueChanged, this, null);
			}

			RenderState = true;
		}

		#endregion
	}
}
