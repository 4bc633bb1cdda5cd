using System;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI {
	/******************************************************************/
	/// <summary>
	/// Class for storing and accessing images as SDL surfaces.
	/// </summary>
	/******************************************************************/
	public class aedImage : IDisposable {
		private IntPtr surfacePointer = IntPtr.Zero;
		private Sdl.SDL_Surface cachedSurfaceObject;

		/******************************************************************/
		/// <summary>
		/// Set/retrieve the underlying surface pointer.
		/// </summary>
		/******************************************************************/
		public IntPtr Surface {
			get { return surfacePointer; }
			set {
				surfacePointer = value;
				// Only a non-zero pointer refreshes the cached SDL_Surface, so setting Zero leaves
				// SurfaceObject holding the previous value. The old pointer is not freed here.
				if (value != IntPtr.Zero)
					cachedSurfaceObject = Utils.GetSurfaceObjectFromPointer(value);
			}
		}
		/******************************************************************/
		/// <summary>
		/// Retrieve the underlying SDL_Surface object.
		/// </summary>
		/******************************************************************/
		public Sdl.SDL_Surface SurfaceObject {
			get { return cachedSurfaceObject; }
		}

		/******************************************************************/
		/// <summary>
		/// Default constructor for the class.
		/// </summary>
		/******************************************************************/
		public aedImage() {
			surfacePointer = IntPtr.Zero;
		}

		/******************************************************************/
		/// <summary>
		/// Constructor for the class.
		/// </summary>
		/// <param name="surface">
		/// Pointer to an SDL surface.
		/// </param>
		/******************************************************************/
		public aedImage(IntPtr surface) {
			// Goes through the Surface setter so the cached surface object is filled in as well.
			Surface = surface;
		}

		/******************************************************************/
		/// <summary>
		/// Is two images the same object?
		/// </summary>
		/******************************************************************/
		public override bool Equals(object obj) {
			if (!(obj is aedImage))
				return false;
			// No == operator is defined on this class, so this is reference equality. Two wrappers
			// around the same pointer are not equal.
			return (this == (aedImage)obj);
		}

		/******************************************************************/
		/// <summary>
		/// Return a hash value for this object.
		/// </summary>
		/******************************************************************/
		public override int GetHashCode() {
			// Matches the reference equality used in Equals.
			return base.GetHashCode();
		}

		/******************************************************************/
		/// <summary>
		/// Free resources used by the class.
		/// </summary>
		/******************************************************************/
		public void Dispose() {
			if (surfacePointer != IntPtr.Zero) {
				Sdl.SDL_FreeSurface(surfacePointer);
				// Zeroing the pointer makes a second Dispose call do nothing, so the surface is
				// not freed twice.
				surfacePointer = IntPtr.Zero;
			}
		}
	}
}
