using System;
using System.Collections.Generic;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI {
	/******************************************************************/
	/// <summary>
	/// Class used for memory management of an aedImage collection.
	/// </summary>
	/******************************************************************/
	public class aedImageBank : IDisposable {

		/// <summary>
		/// The bank owns its images. Deleting one, or disposing the bank, disposes the image.
		/// </summary>
		private List<aedImage> imageList;

		/******************************************************************/
		/// <summary>
		/// Readonly property that returns the number of images in the
		/// bank.
		/// </summary>
		/******************************************************************/
		public short Size {
			get { if (imageList == null) return 0; else return (short)imageList.Count; }
		}

		/******************************************************************/
		/// <summary>
		/// Constructor for the class.
		/// </summary>
		/******************************************************************/
		public aedImageBank() {
			imageList = new List<aedImage>();
		}

		/******************************************************************/
		/// <summary>
		/// Add an image to the bank.
		/// </summary>
		/******************************************************************/
		public short AddImage(aedImage image) {
			imageList.Add(image);
			// The returned index is the new last position. For example, the third image added to
			// an empty bank gets 2.
			return (short)(imageList.Count - 1);
		}

		/******************************************************************/
		/// <summary>
		/// Remove an image from the cache.
		/// </summary>
		/// <remarks>
		/// This function calls the Dispose() method on the target aedImage.
		/// </remarks>
		/******************************************************************/
		public bool DeleteImage(short index) {
			if (index >= 0 && index < imageList.Count) {
				imageList[index].Dispose();
				// Later images move down one index, so indices returned by AddImage go stale after
				// a deletion. Deleting 1 from three images moves the last one to 1.
				imageList.RemoveAt(index);
				return true;
			}
			return false;
		}

		/******************************************************************/
		/// <summary>
		/// Retrieve an image from the cache.
		/// </summary>
		/// <returns>
		/// An object of type aedImage, or null.
		/// </returns>
		/******************************************************************/
		public aedImage GetImage(short index) {
			// Out-of-range indices, including negative ones, give null rather than an exception.
			if (index < 0 || index >= imageList.Count)
				return null;
			else
				return imageList[index];
		}

		/******************************************************************/
		/// <summary>
		/// Called to release resources within this class.
		/// </summary>
		/******************************************************************/
		public void Dispose() {
			Dispose(true);
		}

		/******************************************************************/
		/// <summary>
		/// Called to release resources within this class.
		/// </summary>
		/******************************************************************/
		protected virtual void Dispose(bool isDisposing) {
			// Always deleting index 0 works because each removal shifts the rest down. The loop
			// ends when the bank is empty.
			while (Size > 0)
				DeleteImage(0);
		}
	}
}
