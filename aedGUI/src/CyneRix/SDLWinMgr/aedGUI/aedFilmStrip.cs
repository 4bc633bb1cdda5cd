using System;
using System.IO;
using System.Collections.Generic;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI {
	/******************************************************************/
	/// <summary>
	/// This widget displays a scrolling series of images.  This can
	/// be a horizontal or vertical filmstrip.  Typically used with dialog
	/// boxes that require image selection.
	/// </summary>
	/******************************************************************/
	public class aedFilmStrip : aedWidget {

		private aedImageBank images = null;
		private aedScrollBar scrollBar;
		private short thumbWidth = 10;
		private short selectedImage = 0;
		private List<string> imageFileNames;
		private short thumbHeight;
		private short firstImage = 0;
		/******************************************************************/
		/// <summary>
		/// Set the "widget ID" property.  Overriden so scrollbar ID can be set.
		/// </summary>
		/******************************************************************/
		public override string ID {
			get { return base.ID; }
			// Keeps the scroll bar's ID in step as ID + "_scrollbar".
			set {
				base.ID = value;
				if (scrollBar != null)
					scrollBar.ID = value + "_scrollbar";
			}
		}
		/******************************************************************/
		/// <summary>
		/// Readonly access to the currently selected filename.  If an image
		/// was loaded from disk, this will contain its name.
		/// </summary>
		/******************************************************************/
		public string SelectedFile {
			get {
				// Tiled loads leave the file list empty, so SelectedFile is null after
				// LoadTiledImage.
				if (selectedImage >= 0 && selectedImage < imageFileNames.Count)
					return imageFileNames[selectedImage];
				else
					return null;
			}
		}
		/******************************************************************/
		/// <summary>
		/// Readonly access to the selected image.
		/// </summary>
		/// <returns>Reference to an aedImage object.</returns>
		/******************************************************************/
		public aedImage SelectedImage {
			get {
				if (selectedImage >= 0 && selectedImage < images.Size)
					return images.GetImage(selectedImage);
				else
					return null;
			}
		}
		/******************************************************************/
		/// <summary>
		/// Readonly access to the selected image's index.
		/// </summary>
		/******************************************************************/
		public short SelectedIndex {
			get { return selectedImage; }
		}

		/******************************************************************/
		/// <summary>
		/// Called when the widget has been created.  Create scrollbars and
		/// any objects in memory that are required.
		/// </summary>
		/******************************************************************/
		public override void Create(aedWidget thisParent, aedRect pos, string caption) {
			base.Create(thisParent, pos, caption);

			Border = aedBorderTypes.Squared;

			scrollBar = new aedScrollBar(aedOrientation.Horizontal);
			// An 18-pixel scroll bar across the bottom. The same 18 is subtracted when thumbHeight
			// is computed.
			scrollBar.Create(this, new aedRect(0, Constants.WidgetAnchorParentOtherEdge, Constants.WidgetTakeOverParentSize, 18), String.Empty);
			scrollBar.ValueChanged += new aedEventHandler(handleScrolling);

			images = new aedImageBank();
			imageFileNames = new List<string>();
		}

		/******************************************************************/
		/// <summary>
		/// Function must be called when the list of images has changed.
		/// </summary>
		/******************************************************************/
		private void resetScrollBarLimits() {
			aedApplication.Log.LogMessage(aedLogMessageType.Debug, "filmstrip - Position.Width is " + Position.Width + ", images width is " + images.Size * (thumbWidth + 3));
			// Each thumbnail takes its width plus a 3-pixel gap. The scroll bar hides when all
			// fit, e.g. 10 thumbnails of 40 need 430, so a 500-pixel width hides it.
			if (Position.Width > images.Size * (thumbWidth + 3)) {
				scrollBar.Hide();
				return;
			}
			// The maximum is the number of images minus those that fit, e.g. 20 images of 40 in
			// 300 pixels: 300 / 43 = 6, so the maximum is 14.
			int sbMax = Utils.GetInt(images.Size - Position.Width / (thumbWidth + 3));
			if (sbMax < 0)
				sbMax = 0;
			scrollBar.SetRange(0, (uint)sbMax);
			if (!scrollBar.IsVisible)
				scrollBar.Show();
		}

		/******************************************************************/
		/// <summary>
		/// Load a new image bank from a tiled image.
		/// </summary>
		/******************************************************************/
		public void LoadTiledImage(string filename, int frames, int columns, short framewidth, short frameheight) {
			if (framewidth <= 0 || frameheight <= 0)
				throw new InvalidDataException("Frame size outside of allowed scope");
			
			IntPtr bufferSurface = SdlImage.IMG_Load(Utils.GetAbsoluteFilePath(filename));
			if (bufferSurface == IntPtr.Zero)
				throw new BadImageFormatException("Unable to load image file: " + filename);
			IntPtr originalSurface = Sdl.SDL_DisplayFormat(bufferSurface);
			Sdl.SDL_FreeSurface(bufferSurface);

			// The height minus a 6-pixel margin and the scroll bar, e.g. a height of 100 gives
			// thumbnails 76 high.
			thumbHeight = Utils.GetShort(position.Height - 6 - 18);
			// One zoom factor scales both axes, e.g. 64-pixel frames into 76 gives 1.1875.
			double percent = Utils.GetDouble((double)thumbHeight / (double)frameheight);
			// Zero columns means derive them from the image width. The minimum of 1 keeps the
			// modulo below from dividing by zero.
			if (columns == 0)
				columns = Math.Max(1, Utils.GetRectFromSurface(originalSurface).w / framewidth);
			// The previous images are disposed and the names cleared. Tiled loads add no names.
			images.Dispose();
			imageFileNames.Clear();

			for (int f = 0; f < frames; f++) {
				// Frame f sits at column f % columns and row f / columns, e.g. with 4 columns
				// frame 5 is at (framewidth, frameheight).
				short x = Utils.GetShort(f % columns * framewidth);
				short y = Utils.GetShort((f / columns) * frameheight);
				Sdl.SDL_Rect source = new Sdl.SDL_Rect(x, y, framewidth, frameheight);
				Sdl.SDL_Rect dest = new Sdl.SDL_Rect(0, 0, framewidth, frameheight);
				IntPtr buffer = DrawLibs.CreateSurface(0, framewidth, frameheight);
				Sdl.SDL_BlitSurface(originalSurface, ref source, buffer, ref dest);

				IntPtr zoomed = SdlGfx.rotozoomSurface(buffer, 0, percent, 1);
				aedImage image = new aedImage(zoomed);
				images.AddImage(image);

				// Only the unscaled copy is freed; the zoomed surface belongs to its aedImage.
				Sdl.SDL_FreeSurface(buffer);
			}

			Sdl.SDL_FreeSurface(originalSurface);
			if (images.Size > 0)
				thumbWidth = Utils.GetShort(images.GetImage(0).SurfaceObject.w);
			resetScrollBarLimits();
		}
		/******************************************************************/
		/// <summary>
		/// Load a new image bank from a directory.
		/// </summary>
		/// <param name="dirname">Directory path to load files from.</param>
		/******************************************************************/
		public void LoadDirectory(string dirname) {
			string path = Utils.GetAbsoluteFilePath(dirname);
			if (!Directory.Exists(path))
				throw new IOException("Invalid directory name: " + path);

			thumbHeight = Utils.GetShort(position.Height - 6 - 18);
			images.Dispose();
			imageFileNames.Clear();

			foreach (string filename in Directory.GetFiles(path)) {
				IntPtr bufferSurface = SdlImage.IMG_Load(filename);
				if (bufferSurface == IntPtr.Zero)
					continue;
				IntPtr originalSurface = Sdl.SDL_DisplayFormat(bufferSurface);
				Sdl.SDL_FreeSurface(bufferSurface);

				// Each file is scaled by its own height to reach thumbHeight.
				double percent = Utils.GetDouble((double)thumbHeight / (double)Utils.GetRectFromSurface(originalSurface).h);
				IntPtr thumbSurface = SdlGfx.rotozoomSurface(originalSurface, 0, percent, 1);
				aedImage newImage = new aedImage(thumbSurface);
				images.AddImage(newImage);
				imageFileNames.Add(filename);

				Sdl.SDL_FreeSurface(originalSurface);
			}

			if (images.Size > 0)
				thumbWidth = Utils.GetShort(images.GetImage(0).SurfaceObject.w);
			resetScrollBarLimits();
		}

		/******************************************************************/
		/// <summary>
		/// Set the index number of the selected image.  Indexes outside
		/// of the loaded images are ignored.
		/// </summary>
		/******************************************************************/
		public void SetSelectedImage(short index) {
			if (index >= 0 && index < images.Size)
				selectedImage = index;
		}
		/******************************************************************/
		/// <summary>
		/// Set the selected image based on the image's file name.  This will
		/// not work if you created an empty instance of an "aedFilmStrip",
		/// or if you called the "LoadTiledImage" function.
		/// </summary>
		/******************************************************************/
		public void SetSelectedImage(string filename) {
			for (short i = 0; i < imageFileNames.Count; i++) {
				if (imageFileNames[i] == filename) {
					selectedImage = i;
					return;
				}
			}
		}

		/******************************************************************/
		/// <summary>
		/// Private.  Used to handle scrollbar events.
		/// </summary>
		/******************************************************************/
		private void handleScrolling(object sender, aedEventArgs e) {
			firstImage = Utils.GetShort(scrollBar.Value);
			RenderState = true;
		}

		/******************************************************************/
		/// <summary>
		/// Called when the left button is pressed within
		/// the widget's display area.
		/// </summary>
		/******************************************************************/
		public override void WM_LButtonDown(short x, short y) {
			short xrel = Utils.GetShort(x - GetScreenPosition().X);
			// The slot is xrel / (thumbWidth + 3) past firstImage, e.g. xrel 100 with 43-pixel
			// slots picks firstImage + 2. Out-of-range indexes are ignored.
			SetSelectedImage(Utils.GetShort(firstImage + (xrel / (thumbWidth + 3))));
			aedApplication.Log.LogMessage(aedLogMessageType.Debug, "Clicked on image #" + selectedImage);
			RenderState = true;
		}

		/******************************************************************/
		/// <summary>
		/// Called when the window needs to be rendered to surface.
		/// </summary>
		/******************************************************************/
		public override void Render() {
			Sdl.SDL_Rect src = new Sdl.SDL_Rect(0, 0, thumbWidth, thumbHeight);
			Sdl.SDL_Rect dest = new Sdl.SDL_Rect(3, 3, thumbWidth, thumbHeight);
			for (short i = firstImage; i < images.Size; i++) {
				Sdl.SDL_BlitSurface(images.GetImage(i).Surface, ref src, sdlSurface, ref dest);
				if (i == selectedImage) {
					// A translucent frame 4 pixels larger than the thumbnail, blitted 2 pixels up
					// and left so it surrounds it. It is built and freed on each render.
					IntPtr highlight = DrawLibs.CreateSurface((int)aedSurfaceFlags.AlphaBlending, thumbWidth + 4, thumbHeight + 4);
					Sdl.SDL_Rect highlightSrc = Utils.GetRectFromSurface(highlight);
					Sdl.SDL_FillRect(
						highlight, 
						ref highlightSrc, 
						new aedColor((byte)0, 0, 0, 80).GetSDLInt(highlight)
					);
					DrawLibs.SurfaceLock(highlight);
					DrawLibs.DrawRoundedRectangle(
						highlight,
						0, 0, thumbWidth + 4, thumbHeight + 4,
						3,
						theme.SelectedTextColor);
					DrawLibs.SurfaceUnlock(highlight);
					Sdl.SDL_Rect highlightDest = new Sdl.SDL_Rect(
						(short)(dest.x - 2), (short)(dest.y - 2), (short)(dest.w + 4), (short)(dest.h + 4));
					Sdl.SDL_BlitSurface(highlight, ref highlightSrc, sdlSurface, ref highlightDest);
					Sdl.SDL_FreeSurface(highlight);
				}
				dest.x += Utils.GetShort(thumbWidth + 3);
				// Drawing stops once the next slot starts past the widget's width.
				if (dest.x > Position.Width)
					break;
			}
		}

		public override void Show() {
			base.Show();
			// Limits are recomputed after showing, so the scroll bar's visibility matches the
			// loaded images and current width.
			resetScrollBarLimits();
		}

		/******************************************************************/
		/// <summary>
		/// Called when the window is being destroyed.  Delete any objects
		/// allocated in memory, and release unmanaged resources.
		/// </summary>
		/******************************************************************/
		protected override void Dispose(bool isDisposing) {
			if (images != null) {
				images.Dispose();
				images = null;
			}
			if (scrollBar != null) {
				// The scroll handler is detached before the scroll bar is disposed.
				scrollBar.ValueChanged -= new aedEventHandler(handleScrolling);
				scrollBar.Dispose();
				scrollBar = null;
			}
			base.Dispose(isDisposing);
		}
	}
}
