using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Summary description for aedStaticImage.
	/// </summary>
	public class aedStaticImage : aedWidget
	{
		#region Properties
		
		/// <summary>
		/// Image that this object will display
		/// </summary>
		public aedImage Image
		{
			get { return image; }
			set
			{
				// A null image is stored but leaves the size unchanged, and Render then draws
				// nothing.
				image = value;
				if (image == null)
				{ return; }
				
				// Whenever you set an image, you also set its containing widget's size
				Sdl.SDL_Rect rect = Utils.GetRectFromSurface(image.SurfaceObject);
				// The widget is resized to the image's pixel size, so later centering only matters
				// if the size is changed afterwards.
				SetSize(rect.w, rect.h);
			}
		}

		#endregion

		#region Local Variables

		private aedImage image;

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public aedStaticImage()
		{}

		#endregion

		#region Functions

		/// <summary>
		/// Rendering will blit the image's surface onto the window object's surface
		/// </summary>
		public override void Render()
		{
			// Render draws nothing until an image with a live surface is set.
			if(image == null ||
				image.Surface == System.IntPtr.Zero)
			{
				return;
			}

			// Get the rect for both this object's surface and the image's surface.  We'll need to make sure
			// that if one rectangle's width/height is smaller than the other, we need to set the
			// larger rectangle's X and Y to the result of a formula that centers the smaller rectangle
			Sdl.SDL_Rect objectRect = Utils.GetRectFromSurface(sdlSurfaceObject);
			Sdl.SDL_Rect imageRect = Utils.GetRectFromSurface(image.SurfaceObject);

			// If the image's width is smaller than the object's width, set the rect's X position to 
			// the object's X position (which is usually 0) added to the half way point of the width of the object minus
			// the half way point of the blitting surface
			if(imageRect.w < objectRect.w)
			{
				// Narrow image: it is centered in the destination. Object 100 wide, image 60 wide
				// gives x = 0 + 50 - 30 = 20, with the destination width cut to 60.
				objectRect.x = Utils.GetShort(objectRect.x + (objectRect.w / 2 - imageRect.w / 2));
				objectRect.w = imageRect.w;
			}
			else
			{
				// Otherwise take the horizontally centered part of the image
				imageRect.x = Utils.GetShort(imageRect.w / 2 - objectRect.w / 2);
				// Wide image: its centered part is copied. Image 200, object 100 gives a source x
				// of 100 - 50 = 50, copying 100 pixels.
				imageRect.w = objectRect.w;
			}

			// Do the same for the Y coordinates
			if(imageRect.h < objectRect.h)
			{
				objectRect.y = Utils.GetShort(objectRect.y + (objectRect.h / 2 - imageRect.h / 2));
				objectRect.h = imageRect.h;
			}
			else
			{
				imageRect.y = Utils.GetShort(imageRect.h / 2 - objectRect.h / 2);
				imageRect.h = objectRect.h;
			}

			// Make sure that the source image has this object's alpha value
			Sdl.SDL_SetAlpha(image.Surface, (UInt32)(Sdl.SDL_SRCALPHA | Sdl.SDL_RLEACCEL), AlphaValue);

			// Then simply blit the source image onto this object's surface with the alpha value applied
			Sdl.SDL_BlitSurface(image.Surface, ref imageRect, sdlSurface, ref objectRect);
			
		}

		#endregion

		/// <summary>
		/// Dispose of all of the resources used by this window object,
		/// including the underlying SDL_Surface itself
		/// </summary>
		/// <param name="isDisposing">True if this function was called explictly, else false</param>
		protected override void Dispose(bool isDisposing)
		{
			if(image != null)
			{
				// This widget disposes the image it holds, so the same aedImage must not be used
				// after the widget is disposed.
				image.Dispose();
				image = null;
			}

			base.Dispose (isDisposing);
		}
	}
}
