using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Main aed application object. This object is static and is initialized in Main() and destroyed when the application terminates.
	/// </summary>
	public class aedApplication
	{
		/// <summary>
		/// Initializes the aed framework.
		/// </summary>
		public static void Initialize()
		{
			Sdl.SDL_Surface videoSurface = Utils.GetSurfaceObjectFromPointer(Sdl.SDL_GetVideoSurface());
			pixelFormat = (Sdl.SDL_PixelFormat)Marshal.PtrToStructure(videoSurface.format, typeof(Sdl.SDL_PixelFormat));

			fonts = new List<aedFontEntry>();
			memFonts = new List<aedMemFontEntry>();
			fontPaths = new List<string>();

			themes = new List<aedTheme>();

			StringLabels = new Dictionary<int, string>();

			log = new aedLog();

			// Init TTF engine
			if(SdlTtf.TTF_Init() == -1)
			{
				log.LogMessage(aedLogMessageType.Fatal, "Couldn't init FreeType engine, exiting." + Environment.NewLine);
			}

			// Add application's root directory to font paths
			aedApplication.AddFontPath(Utils.GetAbsoluteFilePath());

			// Enable unicode translation. This slows it down a little but is very nice to have sometimes.
			// You can disable it with EnableUnicode = false; after aedApplication.Initialize() has been called;
			Sdl.SDL_EnableUNICODE(1);

			// Key repeat: SDL_EnableKeyRepeat(delay, interval);
			Sdl.SDL_EnableKeyRepeat(500, 30);

			// Add empty default theme. this one takes 0 index
			themes.Add(new aedTheme());
			
			initDone = true;
		}

		/// <summary>
		/// Returns background surface or IntPtr.Zero if no background is set. Intended for use with custom clipping routines.
		/// </summary>
		public static IntPtr BackgroundImage
		{
			get { return backgroundImage; }
		}
		
		/// <summary>
		/// Gets the text in clipboard, if any. You can set it to copy text to clipboard as well.
		/// </summary>
		public static string ClipBoardText
		{
			get
			{
				try
				{
					string paste = Clipboard.GetText();

					if (Utils.StringIsNullOrEmpty(paste))
						return clipBoardText;

					return paste.Trim();
				}
				catch (Exception ex) // display caught exception in log
				{
					aedApplication.Log.LogMessage(aedLogMessageType.Error,
						"Clipboard GET error: " + ex.ToString());
				}

				return clipBoardText;
			}
			set
			{
				// just set the ones and zeroes, we dont care if the permanent storage fails.
				clipBoardText = value;

				try
				{
					Clipboard.SetText(value);
				}
				catch(Exception ex)
				{
					// display caught exception in log
					aedApplication.Log.LogMessage(aedLogMessageType.Error,
						"Clipboard SET error: " + ex.ToString());
				}
			}
		}
		
		/// <summary>
		/// Returns custom cursor or null if no custom cursor set.
		/// </summary>
		public static aedCursor CustomCursor
		{
			get
			{
				return customCursor;
			}
			set
			{
				customCursor = value;
			}
		}
		
		/// <summary>
		/// Gets/sets the default font name for widgets and such.
		/// </summary>
		public static string DefaultFontName
		{
			get { return defaultFontName; }
			set { defaultFontName = value; }
		}
		
		/// <summary>
		/// Gets or sets whether application uses unicode translation (default: true).
		/// </summary>
		public static bool EnableUnicode
		{
			get { return useUnicode; }
			set 
			{
				useUnicode = value;
				Sdl.SDL_EnableUNICODE(value == true ? 1 : 0);
			}
		}
	
		private static aedDialogBox currentDialogBox
		{
			get { return currentDialog; }
			set
			{
				if (value == null)
					rootWidget.AlphaValue = 255;
				else
					rootWidget.AlphaValue = 120;

				currentDialog = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the widget that has focus.
		/// </summary>
		public static aedWidget FocusWidget
		{
			get { return focusWidget; }
			set 
			{
				if(currentDialogBox != null)
				{
					if(value == null && currentDialogBox.IsVisible == false)
					{
						currentDialogBox = null; // dialog went kaput, so dialog box should, too
						focusWidget = null;
						return;
					}

					// Make sure we're not trying to set a focus widget that isn't in current modal dialog
					if(value != null && currentDialogBox.FindWidget(value) == null)
					{
						currentDialogBox.BlinkTitlebar();
						return;
					}
				}
				// No currentDialogBox, yet, so check if what we're awnt to focus is a dialog
				else if(value is aedDialogBox)
				{
					currentDialogBox = value as aedDialogBox;
				}

				// nope - not focusable, so the focus remains that of the modal's, if any.
				if (value == null || !value.CanFocus)
				{
					if (value == null && currentDialogBox != null)
					{
						currentDialogBox = null;
					}

					focusWidget = null;
					return;
				}

				// Try to handle focus lost events and whatnot
				if(focusWidget != null && focusWidget != rootWidget)
				{
					focusWidget.ActiveBorder = false;
					focusWidget.RenderState = true;
					focusWidget.WM_LostFocus();

					focusWidget.RaiseEvent(aedEvents.LostFocus, focusWidget, null);
				}

				focusWidget = value;

				// ...and get focused
				if(focusWidget != null && focusWidget != rootWidget)
				{
					focusWidget.ActiveBorder = true;
					focusWidget.RenderState = true;
					focusWidget.WM_GotFocus();
					focusWidget.BringToTop();

					focusWidget.RaiseEvent(aedEvents.GotFocus, focusWidget, null);
				}
			}
		}
		
		/// <summary>
		/// Gets the height of the menu widget. If no menu widget is set as a child of root widget, it returns 0.
		/// </summary>
		public static short MenuBarHeight
		{
			get
			{
				if(rootWidget != null)
				{
					for(int i = 0; i < rootWidget.Children.Count; ++i)
					{
						if(rootWidget.Children[i] is aedMenuBar)
						{
							return rootWidget.Children[i].Position.Height;
						}
					}
				}

				return 0;
			}
		}
		
		/// <summary>
		/// Returns whether Initialize() has been called.
		/// </summary>
		public static bool InitDone
		{
			get { return initDone; }
		}
		
		/// <summary>
		/// Returns aedLog object for this application.
		/// </summary>
		public static aedLog Log
		{
			get { return log; }
		}
		
		/// <summary>
		/// Gets the video surface's pixel format.
		/// </summary>
		public static Sdl.SDL_PixelFormat PixelFormat
		{
			get { return pixelFormat; }
		}
		
		/// <summary>
		/// Gets or sets the root widget. Used internally, so be careful!
		/// </summary>
		public static aedWidget RootWidget
		{
			get { return rootWidget; }
			set { rootWidget = value; }
		}
		
		/// <summary>
		/// Request a font given its name and point size, with default style (normal).
		/// </summary>
		/// <param name="name">Font file without extension (ie: Tahoma, Vertstring)</param>
		/// <param name="size">Font size, in points (pt)</param>
		/// <returns>aedFont object or null if not found</returns>
		/// <remarks>You should always call aedFont.Dispose() when you're done with a font object.</remarks>
		public static aedFont RequestFont(string name, byte size)
		{
			return RequestFont(name, size, aedFontStyles.Normal);
		}
		
		/// <summary>
		/// Request a font given its name, point size and style.
		/// </summary>
		/// <param name="name">Font file without extension (ie: Tahoma, Vertstring)</param>
		/// <param name="size">Font size, in points (pt)</param>
		/// <param name="style">Combination of Sdl.TTF_STYLE_x</param>
		/// <returns>aedFont object or null if not found</returns>
		/// <seealso cref="aedFont"/>
		public static aedFont RequestFont(string name, byte size, aedFontStyles style)
		{
			if (Utils.StringIsNullOrEmpty(name))
			{
				log.LogMessage(aedLogMessageType.Fatal, "Requested blank font, perhaps you forgot to set DefaultFontName ?");
				return null;
			}

			if (size == 0)
			{
				log.LogMessage(aedLogMessageType.Fatal, "Requested a font with size 0!");
				return null;
			}

			// First see if we got the entry cached
			foreach(aedFontEntry fontEntry in fonts)
			{
				if(fontEntry.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)
					&&	fontEntry.PointSize == size
					&&	fontEntry.FontPointer.FontStyle == style)
				{
					return fontEntry.FontPointer;
				}
			}

			// We didn't find an exact match in the font entries, but we should try looking for a partial match.
			for(int i = 0; i < fonts.Count; ++i)
			{
				if(fonts[i].Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
				{
					log.LogMessage(aedLogMessageType.Notice,
						string.Format("Font entry ({0}, {1}, {2}) partially found in cache, loading new entry.",
						name, size, style.ToString()));

					return loadFont(fonts[i].FullPath, name, size, style);
				}
			}

			// Search in memory
			foreach(aedMemFontEntry memFontEntry in memFonts)
			{
				if(memFontEntry.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)
					&& memFontEntry.PointSize == size
					&& memFontEntry.FontPointer.FontStyle == style)
				{
					return memFontEntry.FontPointer;
				}
			}

			// We didn't find an exact match in the font entries, but we should try looking for a partial match.
			for(int i = 0; i < memFonts.Count; ++i)
			{
				if(memFonts[i].Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
				{
					log.LogMessage(aedLogMessageType.Notice,
						string.Format("Font entry ({0}, {1}, {2}) not found in cache, loading from memory.",
						name, size, style.ToString()));

					// Create a new entry, add it to the fonts list, and return the new object
					aedMemFontEntry newFontEntry;
					newFontEntry.Name = name;
					newFontEntry.Data = memFonts[i].Data;
					newFontEntry.DataSize = memFonts[i].DataSize;
					newFontEntry.PointSize = size;

					// Open the new font
					newFontEntry.FontPointer = new aedFont();
					if(!newFontEntry.FontPointer.OpenFont(newFontEntry.Data, newFontEntry.DataSize, newFontEntry.PointSize))
					{
						log.LogMessage(aedLogMessageType.Error, "Couldn't create memory font ");
						newFontEntry.FontPointer.Dispose();
						return null;
					}
					newFontEntry.FontPointer.FontStyle = style;

					memFonts.Add(newFontEntry);
					return newFontEntry.FontPointer;
				}
			}

			log.LogMessage(aedLogMessageType.Notice,
				string.Format("Font entry ({0}, {1}, {2}) not found in cache, searching font paths.",
				name, size, style.ToString()));

            string res = string.Empty;
            foreach(string path in fontPaths)
            {
                res = tryFontPath(path, name);
                if(!Utils.StringIsNullOrEmpty(res))
                {
                    return loadFont(res, name, size, style);
                }
            }

            log.LogMessage(aedLogMessageType.Fatal, "Couldn't find font " + name);
			return null;
		}

		private static aedFont loadFont(string fullPath, string name, byte size, aedFontStyles style)
		{
			aedFontEntry fontEntry;
			fontEntry.FullPath = fullPath;
			fontEntry.Name = name;
			fontEntry.PointSize = size;

			fontEntry.FontPointer = new aedFont();

			if(!fontEntry.FontPointer.OpenFont(fontEntry.FullPath, size))
			{
				log.LogMessage(aedLogMessageType.Error, "Couldn't open font " + fontEntry.FullPath);
				fontEntry.FontPointer.Dispose();
				return null;
			}

			fontEntry.FontPointer.FontStyle = style;

			// Add to cache
			log.LogMessage(aedLogMessageType.Debug,
				string.Format("New entry ({0}, {1}, {2}) created from {3}.",
				name, size, style.ToString(), fontEntry.FullPath));

			fonts.Add(fontEntry);
			return fontEntry.FontPointer;
		}

		/// <summary>
		/// Adds a font search path. Can be in the form of C:/Windows/Fonts/ or fonts/ etc.
		/// </summary>
		public static void AddFontPath(string path)
		{
			if(!fontPaths.Contains(path))
				fontPaths.Add(path);
		}

		/// <summary>
		/// Adds a font whose file data is held in memory.
		/// </summary>
		public static void AddMemoryFont(string name, IntPtr data, int size)
		{
			log.LogMessage(aedLogMessageType.Debug,
				string.Format("Adding memory font: {0} at 0x{1}, size {2} bytes",
					name, ((ulong)data).ToString("X8"), size));

			aedMemFontEntry fontEntry;
			fontEntry.Name = name;
			fontEntry.Data = data;
			fontEntry.DataSize = size;
			fontEntry.PointSize = 0;
			fontEntry.FontPointer = null;
			memFonts.Add(fontEntry);
		}
		
		private static string tryFontPath(string path, string name)
		{
			int pos = name.LastIndexOf('.');
			if (pos == -1 || !name.Substring(pos).Equals(".ttf", StringComparison.CurrentCultureIgnoreCase))
				name = name + ".ttf";

			string fName = path + name;

			if (File.Exists(fName))
				return fName;

			return string.Empty;
		}
		
		/// <summary>
		/// Loads a theme from file
		/// </summary>
		/// <param name="file">File to load</param>
		/// <returns>Instance of a theme constructed from file</returns>
		public static aedTheme LoadTheme(string file)
		{
			try
			{
				string fileTrimmed = file;
				if(fileTrimmed.IndexOf(Path.DirectorySeparatorChar) > -1)
				{
					fileTrimmed = fileTrimmed.Substring(fileTrimmed.LastIndexOf(Path.DirectorySeparatorChar) + 1);
				}

				if(!fileTrimmed.EndsWith(".thm")) fileTrimmed += ".thm";

				foreach(aedTheme t in themes)
				{
					if(t.ThemeInfo.FileName == fileTrimmed)
						return t;
				}

				aedTheme theme = new aedTheme(file);
				themes.Add(theme);
				log.LogMessage(aedLogMessageType.Notice, string.Format("Loaded theme {0}", file));

				return theme;
			}
			catch (FileLoadException)
			{
				log.LogMessage(aedLogMessageType.Error,
					string.Format("Critical error loading theme: {0}", file));
				throw;
			}
		}
		
		/// <summary>
		/// Unloads theme with themeName
		/// </summary>
		/// <param name="themeName"></param>
		public static void UnloadTheme(string themeName)
		{
			int idx = -1;

			for (int i = 0; i < themes.Count; ++i)
			{
				if (themes[i].ThemeInfo.Name.Equals(themeName, StringComparison.CurrentCultureIgnoreCase))
				{
					idx = i;
					break;
				}
			}

			if (idx < 0 || idx >= themes.Count)
			{
				log.LogMessage(aedLogMessageType.Error, "Can't unload theme '" + themeName+ "'. Theme not loaded.");
			}
			else
			{
				themes.RemoveAt(idx);
			}
		}
		
		/// <summary>
		/// Returns default theme, which is a theme with white font on a grey background.
		/// Useful to go back to default theme after some widget subtree has changed its theme.
		/// </summary>
		/// <returns></returns>
		public static aedTheme GetDefaultTheme()
		{
			return themes[0]; // that's the default theme (see Itilialize())
		}
		
		/// <summary>
		/// Changes the root widget's theme to themeName.
		/// </summary>
		/// <param name="themeName">Loaded theme's name</param>
		public static void SetTheme(string themeName)
		{
			foreach(aedTheme theme in themes)
			{
				if(theme.ThemeInfo.Name.Equals(themeName, StringComparison.CurrentCultureIgnoreCase))
				{
					rootWidget.Theme = theme;
					Log.LogMessage(aedLogMessageType.Debug, "Setting root widget's theme to '" + themeName + "'.");
				}
			}
		}
		
		public static string GetLanguageCaption(int entryIndex)
		{
			if(StringLabels.Count == 0 || !StringLabels.ContainsKey(entryIndex))
			{
				// No multi-language file loaded, return static data
				switch(entryIndex)
				{
					case 65003: // Cancel
						return "Cancel";
					case 65002: // No
						return "No";
					case 65001: // Yes
						return "Yes";
					case 65000: // Ok
						return "OK";
					default:
						return string.Empty;
				}
			}
			else
			{
				// Return cached language label
				return StringLabels[entryIndex];
			}
		}

		/// <summary>
		/// Loads a language file containing strings for commonly-used UI entires
		/// </summary>
		/// <param name="filename">The language resource file to load</param>
		public static void LoadLanguageResourceFile(string valueName, string filename)
		{	
			// New File
			StringLabels.Clear();
			
			if(!File.Exists(filename))
			{
				Log.LogMessage(aedLogMessageType.Error, "Language resource file load failed. File not found: "
					+ filename);
				return;
			}
			
			// Read in our lines
			StreamReader sr = File.OpenText(filename);
			Language = valueName + "|" + sr.ReadLine();
			string line;
			string[] parts;
			
			using(sr)
			lock(sr)
			{
				// loop through our lines
				while(!sr.EndOfStream)
				{
					line = sr.ReadLine().Trim();
					
					if(!Utils.StringIsNullOrEmpty(line))
					{
						parts = line.Split('=');
						Log.LogMessage(aedLogMessageType.Debug,
							string.Format("--> Loaded language line - item {0}, value '{1}' ",
											parts[0], parts[1]));
						StringLabels.Add(Utils.GetInt(parts[0]), parts[1]);
					}
				}
			}
			
			// Assure proper rendering to new text
			rootWidget.MakeAllDirty();
			
			// Fix widgets that cache text (being reset to minimum width)
			// This also assures we render them based on new Language below
			fixCaptionsOnWidgets(rootWidget);
		}
		
		// Go through the children recursively and fix widgets that <need> it.
		private static void fixCaptionsOnWidgets(aedWidget w)
		{	// This is ugly but better in the Application textures so other developers don't have to think
			// about it and just change language ! Works very well
			if (w is aedTabContainer)
				((aedTabContainer)w).ResetTabSizeForLanguageChange();
			if (w is aedStaticText)
				((aedStaticText)w).ResetCachedCaption();					

			// Find children
			for (int i = 0; i < w.Children.Count; ++i)
				fixCaptionsOnWidgets(w.Children[i]);
		}

		/// <summary>
		/// Class-internal. This is called from aed main loop. Events are processed here, and sent to widgets that have focus.
		/// </summary>
		public static bool PollEvent(ref Sdl.SDL_Event evt)
		{
			bool res;
			res = (Sdl.SDL_PollEvent(out evt) == 1);

#if !__MonoCS__
			if(res)
			{
				processEvent(evt);
			}
#endif

			return res;
		}
		
		private static void processEvent(Sdl.SDL_Event evt)
		{
			aedWidget underCursor;

			Log.LogMessage(aedLogMessageType.Debug, "Processing event: " + evt.type.ToString());

			switch(evt.type)
			{
				// KEYBOARD
				case Sdl.SDL_KEYDOWN:
					aedKeyEvent key;
					key.KeyCode = evt.key.keysym.sym;
					key.Unicode = evt.key.keysym.unicode;

					if(focusWidget != null && focusWidget.IsEnabled)
					{
						focusWidget.WM_KeyDown(key);
						focusWidget.RaiseEvent(aedEvents.KeyDown, focusWidget, new aedEventArgs(key));
					}
					
					break;

				// MOUSE_MOTION
				case Sdl.SDL_MOUSEMOTION:
					int mouseEnteredCounter;

					// Send MouseLeave events to previous hot widget
					// they need this to update their cached screen position (for dragging windows around etc)
					// don't send this out to widgets that are already gone
					for (mouseEnteredCounter = 0; mouseEnteredCounter < mouseEntered.Count; ++mouseEnteredCounter)
					{
						#region MouseLeave management
						aedWidget w = rootWidget.FindWidget(mouseEntered[mouseEnteredCounter]);
						
						if (w != null && !w.IsMouseOver())
						{							
							w.RaiseEvent(aedEvents.MouseLeave, w, null);
							w.WM_MouseLeave();

							mouseEntered.RemoveAt(mouseEnteredCounter--);
						}
						#endregion
					}

					// If we're dragging a scrollbar (or something), keep sending events to widget under cursor
					// Must reset scrollbar state, however, in case we're sliding over another widget.
					if(focusWidget != null && focusWidget.IsEnabled &&
						(focusWidget.IsLPressed || focusWidget.IsRPressed))
					{
						underCursor = focusWidget;
					}
					else
						underCursor = rootWidget.FindChildAtCoord(evt.motion.x, evt.motion.y);

					if(currentDialogBox != null && currentDialogBox.FindWidget(underCursor) == null)
						break;

					if (underCursor != null && underCursor.IsEnabled)
					{
						// if we find the window, send a MouseEnter event
						if (!mouseEntered.Contains(underCursor.ID))
						{
							underCursor.RaiseEvent(aedEvents.MouseEnter, underCursor, null);
							underCursor.WM_MouseEnter();

							mouseEntered.Add(underCursor.ID);
						}
						// Allow member functions of aedWidget to send extra events
						underCursor.WM_MouseMove(evt.motion.x, evt.motion.y, evt.motion.xrel, evt.motion.yrel);
						
						// Then send events from app level
						aedRect mousePos = new aedRect(evt.motion.x, evt.motion.y, 0, 0);
						underCursor.RaiseEvent(aedEvents.MouseMove, underCursor, new aedEventArgs(mousePos));
					}
	
					break;   // SDL_MOUSEMOTION evt.type
					
				// MOUSE_BUTTON_DOWN
				case Sdl.SDL_MOUSEBUTTONDOWN:
					// Send event only to widget we're hovering on
					underCursor = rootWidget.FindChildAtCoord(evt.button.x, evt.button.y);

					if(currentDialogBox != null && currentDialogBox.FindWidget(underCursor) == null)
					{
						currentDialogBox.BlinkTitlebar();
						break;
					}

					if(underCursor != focusWidget) // Fixing mouse focus
						FocusWidget = underCursor;

					if(underCursor != null && underCursor.IsEnabled)
					{
						// left button
						if (evt.button.button == 1)
						{
							underCursor.WM_LButtonDown(evt.button.x, evt.button.y);
							underCursor.RaiseEvent(aedEvents.MouseLeftButtonDown, underCursor, null);
						}
						else if (evt.button.button == 3)
						{
							underCursor.WM_RButtonDown(evt.button.x, evt.button.y);
							underCursor.RaiseEvent(aedEvents.MouseRightButtonDown, underCursor, null);
						}
					}
					break; // SDL_MOUSEBUTTONDOWN

				// MOUSE_BUTTON_UP
				case Sdl.SDL_MOUSEBUTTONUP:

					// Send event only to widget we're hovering on
					if(focusWidget != null && focusWidget.IsEnabled)
					{
						if (evt.button.button == 1)
						{
							focusWidget.WM_LButtonUp(evt.button.x, evt.button.y);
							focusWidget.RaiseEvent(aedEvents.MouseLeftButtonUp, focusWidget, null);
						}
						else if (evt.button.button == 3)
						{
							focusWidget.WM_RButtonUp(evt.button.x, evt.button.y);
							focusWidget.RaiseEvent(aedEvents.MouseRightButtonUp, focusWidget, null);
						}
					}

					break; // SDL_MOUSEBUTTONUP

				// EXPOSE
				case Sdl.SDL_VIDEOEXPOSE: // also used for window screenshotting (yah, who'd have thunk it?)
					rootWidget.MakeAllDirty();
					break; // SDL_VIDEOEXPOSE

				// ACTIVEVENT
				case Sdl.SDL_ACTIVEEVENT:

					if ((evt.active.state & (Sdl.SDL_APPACTIVE | Sdl.SDL_APPINPUTFOCUS)) != 0 && evt.active.gain == 1) 

						// Most annoying bug. totally not SDL's fault. users may alt-tab without sending us
						// SDL_VIDEOEXPOSE. but since we're also gaining focus when we're visible, ignore the events
						// we send ourselves to beat laziness.
					{
						rootWidget.MakeAllDirty();
					}

					break; // SDL_ACTIVEEVENT


				// RESIZE - this could get messy.
				case Sdl.SDL_VIDEORESIZE:
					short screenWidth = (short)evt.resize.w;
					short screenHeight = (short)evt.resize.h;
					Sdl.SDL_Surface videoSurface = Utils.GetSurfaceObjectFromPointer(Sdl.SDL_GetVideoSurface());
					pixelFormat = (Sdl.SDL_PixelFormat)Marshal.PtrToStructure(videoSurface.format, typeof(Sdl.SDL_PixelFormat));

					// Old code crashed in fullscreen, since there's no resize event
					// there. As far as I remember, this is when users switch video resolution.
					IntPtr res = Sdl.SDL_SetVideoMode(screenWidth, screenHeight, pixelFormat.BitsPerPixel,
						videoSurface.flags);

					if (res == IntPtr.Zero)
					{
						throw new BadImageFormatException("SDL_SetVideoMode failed: " + Sdl.SDL_GetError());
					}

					rootWidget.WM_SizeChanged(screenWidth, screenHeight);
					rootWidget.MakeAllDirty();

					break; // SDL_VIDEORESIZE

				// KEYUP
				case Sdl.SDL_KEYUP:
					break; // SDL_KEYUP
			}
		}


		private static bool useUnicode = true;

		/// <summary>
		/// Checks if we're allowed to set the background; if not, issues an error.
		/// </summary>
		/// <param name="justColor">Determines what we're trying to set; useful for error notifications.</param>
		/// <returns>False upon failure, true on success</returns>
		private static bool canSetBackground(bool justColor)
		{
			if(!initDone)
			{
				Log.LogMessage(aedLogMessageType.Error, "Unable to set background " +
					(justColor ? "color" : "image") + " because aedApplication not initialized.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Fills the background with color
		/// </summary>
		/// <param name="newColor">The new background color</param>
		/// <returns>True if color was set, false if not</returns>
		public static bool SetBackgroundColor(aedColor newColor)
		{
			if(!canSetBackground(true)) return false;

			suspendDrawing = true;

			rootWidget.BGColor = aedColor.Transparent; // make sure rootWidget doesn't overlap backgroundImage.

			freeBackground();
			backgroundImage = DrawLibs.CreateSurface(Sdl.SDL_HWSURFACE | Sdl.SDL_RLEACCEL,
				RootWidget.Position.Width, RootWidget.Position.Height);

			int fillColor = newColor.GetSDLInt(backgroundImage);

			Sdl.SDL_Rect r = Utils.GetRectFromSurface(backgroundImage);
			Sdl.SDL_FillRect(backgroundImage, ref r, fillColor);

			suspendDrawing = false;

			return true;
		}
		
		
		/// <summary>
		/// Loads an image to use as the background
		/// </summary>
		/// <param name="imgToLoad">File to load image from</param>
		/// <param name="stretched">Whether to fill the screen in without tiling</param>
		/// <returns>True if the image was loaded, false if not</returns>
		public static bool SetBackgroundImage(string imgToLoad, bool stretched)
		{
			if(!canSetBackground(false)) return false;
			
			suspendDrawing = true;

			// Free previous
			freeBackground();

			// We are about to hide it; set it to transparent
			rootWidget.BGColor = aedColor.Transparent;

			IntPtr rawImage = SdlImage.IMG_Load(Utils.GetAbsoluteFilePath(imgToLoad));
			if (rawImage == IntPtr.Zero)
			{
				Log.LogMessage(aedLogMessageType.Error, "Unable to load background image " + imgToLoad);
				suspendDrawing = false;
				return false;
			}

			IntPtr loaded = Sdl.SDL_DisplayFormat(rawImage);
			Sdl.SDL_FreeSurface(rawImage);

			Sdl.SDL_Rect res = Utils.GetRectFromSurface(loaded);

			backgroundImage = DrawLibs.CreateSurface(Sdl.SDL_HWSURFACE | Sdl.SDL_RLEACCEL,
				RootWidget.Position.Width, RootWidget.Position.Height);

			if (stretched)
			{
				double ratioX = Utils.GetDouble(RootWidget.Position.Width / (double)res.w);
				double ratioY = Utils.GetDouble(RootWidget.Position.Height / (double)res.h);
				Log.LogMessage(aedLogMessageType.Debug, "Resize Ratios: W=" + ratioX + ", H=" + ratioY);

				IntPtr modImg = SdlGfx.rotozoomSurface(loaded, 0.0, (ratioX > ratioY) ? ratioX : ratioY, 1);
				
				Sdl.SDL_Rect modRes = Utils.GetRectFromSurface(modImg);
				res = Utils.GetRectFromSurface(backgroundImage);

				if (modRes.w > res.w)
				{
					modRes.x = Utils.GetShort((modRes.w - res.w) / 2);
					modRes.w = res.w;
				}

				if (modRes.h > res.h)
				{
					modRes.y = Utils.GetShort((modRes.h - res.h) / 2);
					modRes.h = res.h;
				}

				Sdl.SDL_BlitSurface(modImg, ref modRes, backgroundImage, ref res);
				Sdl.SDL_FreeSurface(modImg);
			}
			else // TILED
			{
				Sdl.SDL_Rect destRes = new Sdl.SDL_Rect(res.x, res.y, res.w, res.h);

				for (destRes.y = 0; destRes.y < RootWidget.Position.Height; destRes.y += destRes.h)
				{
					for (destRes.x = 0; destRes.x < RootWidget.Position.Width; destRes.x += destRes.w)
					{
						Sdl.SDL_BlitSurface(loaded, ref res, backgroundImage, ref destRes);
					}
				}
			}

			Sdl.SDL_FreeSurface(loaded);
			suspendDrawing = false;

			return true;
		}

		// Used internally
		private static void freeBackground()
		{
			if (backgroundImage != IntPtr.Zero)
			{
				Sdl.SDL_FreeSurface(backgroundImage);
				backgroundImage = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Render all. Useful for mod libs that manage their own clipping - especially 3D models.
		/// </summary>
		public static void RenderAll()
		{
			Sdl.SDL_PumpEvents(); // Don't know where it's fit to call this.

			if (suspendDrawing == true) return;

			if (rootWidget != null)
			{
				if (backgroundImage != IntPtr.Zero)
				{
					Sdl.SDL_Rect src = rootWidget.Position.GetSDLRect();
					Sdl.SDL_BlitSurface(backgroundImage, ref src, Sdl.SDL_GetVideoSurface(), ref src);
				}

				rootWidget.RenderState = true;
				rootWidget.RenderAll();
			}

			if (customCursor != null) customCursor.Render();
		}
		
		private static string defaultFontName = "";
		private static aedWidget rootWidget = null;
		private static aedWidget focusWidget = null;
		private static aedLog log = null;
		private static aedCursor customCursor = null;
		private static aedDialogBox currentDialog = null;

		// Init-dependancy flags
		private static bool initDone = false;

		private static IntPtr backgroundImage = IntPtr.Zero; // screen background, also clipping assistance

		private static bool suspendDrawing = false;
		
		private static string clipBoardText = string.Empty;
		
		public static string Language = "en";
		
		/// <summary>
		/// Window used to display tooltips.
		/// </summary>
		public static aedWindow ToolTipWindow = null;
		
		private static List<string> mouseEntered = new List<string>();
		
		/// <summary>
		/// Destroys all used objects.
		/// </summary>
		public static void Dispose() { Dispose(true); }
		protected static void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				freeBackground();

				if (focusWidget != null)
				{
					focusWidget = null;
				}

				if (currentDialog != null)
				{
					currentDialog = null;
				}
				
				if(customCursor != null)
				{
					customCursor.Dispose();
					customCursor = null;
				}

				if (ToolTipWindow != null)
				{
					ToolTipWindow.Dispose();
					ToolTipWindow = null;
				}

				if (RootWidget != null)
				{
					RootWidget.Dispose();
					RootWidget = null;
				}

				themes.Clear();

				// Free fonts
				foreach (aedFontEntry fontEntry in fonts)
				{
					fontEntry.FontPointer.CloseFont();
				}
				fonts.Clear();

				// Free fonts
				foreach (aedMemFontEntry fontEntry in memFonts)
				{
					if(fontEntry.FontPointer != null)
						fontEntry.FontPointer.CloseFont();
				}
				memFonts.Clear();

				SdlTtf.TTF_Quit();
			}
		}
		
		private static List<aedFontEntry> fonts;
		private static List<aedMemFontEntry> memFonts;
		private static List<string> fontPaths;

		private static List<aedTheme> themes;

		public static Dictionary<int, string> StringLabels;

		private static Sdl.SDL_PixelFormat pixelFormat; // set by Initialize();
	}

}
