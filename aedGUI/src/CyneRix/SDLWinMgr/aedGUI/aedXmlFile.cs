/*
 * Builds a widget tree from an XML layout given as a file or a string. Both loaders parse into the
 * shared xDoc with external resolution off, then call loadFromXmlDocument, which hands each child
 * of the root layout element to parseChildElements. That method gets a widget from parseElement
 * and recurses into the element's children with that widget as their parent, skipping the children
 * when the result is null. parseElement builds images, sliders, windows, film strips, menus and
 * item entries itself, and resolves any other element name by reflection to an aed-prefixed widget
 * type. After the walk the root widget is told to mark everything dirty.
 */
using System;
using System.Xml;
using System.IO;
using System.Drawing;
using System.Reflection;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI
{
	/// <summary>
	/// Creates a widget heirarchy from an XML file
	/// </summary>
	public class aedXmlFile : IDisposable
	{
		/// <summary>
		/// Set by each Load call and read by loadFromXmlDocument; Dispose clears it.
		/// </summary>
		private XmlDocument xDoc;

		public aedXmlFile ()
		{
		}

		public void LoadFromFile (string filename, aedWidget parent)
		{
			// A missing file fails here, before any widget is created.
			if(!File.Exists(filename))
				throw new FileNotFoundException("Can't find " + filename);
			xDoc = new XmlDocument ();
			// With no resolver, external DTDs and entities are not fetched.
			xDoc.XmlResolver = null;
			xDoc.Load(filename);
			loadFromXmlDocument (parent);
		}

		public void LoadFromString (string xml, aedWidget parent)
		{
			xDoc = new XmlDocument ();
			xDoc.XmlResolver = null;
			// Malformed XML makes LoadXml throw before any widget is created.
			xDoc.LoadXml (xml);
			loadFromXmlDocument (parent);
		}

		private void loadFromXmlDocument (aedWidget parent)
		{
			// The parent is checked only after parsing, so an invalid document throws its own
			// error first.
			if (parent == null)
				throw new ArgumentException ("Fatal exception - cannot load elements to a null parent!");

			aedApplication.Log.LogMessage (aedLogMessageType.Debug, " ~~~~> Starting xml layout load...");
			// The root element must be named layout; otherwise theLayout is null and the loop
			// throws.
			XmlElement theLayout = (XmlElement)xDoc.SelectSingleNode ("layout");
			foreach (XmlNode node in theLayout.ChildNodes)
			{
				// Only comments are skipped. Every other child node is cast to XmlElement, so
				// layout may contain only elements and comments.
				if (node is XmlComment)
					continue;
				aedApplication.Log.LogMessage (aedLogMessageType.Debug, " Adding child to parent... ");
				parseChildElements ((XmlElement)node, parent);
			}
			aedApplication.Log.LogMessage (aedLogMessageType.Debug, " ~~~~> Completed xml layout load!");

			// Force redraw of screen (just in case)
			aedApplication.RootWidget.MakeAllDirty ();
		}

		/// <summary>
		/// Works depth first: the element's widget exists before its children are parsed, because
		/// they use it as their parent.
		/// </summary>
		private void parseChildElements (XmlElement el, aedWidget parent)
		{

			// Parse the current element:
			aedWidget w = parseElement (el, parent);

			// Load any child elements:
			if (null != w && el.ChildNodes.Count > 0)
			{
				// When an element's widget is null, as for a menu item, radio button or list box
				// column, its children are never visited here.
				foreach (XmlNode node in el.ChildNodes)
				{
					if (node is XmlComment)
						continue;
					parseChildElements ((XmlElement)node, w);
				}
			}
		}

		/// <summary>
		/// Parses an XML element node and returns a widget (or null if skipping)
		/// </summary>
		/// <param name="el">Node to parse</param>
		/// <returns>a widget that (may be) placed on the screen</returns>
		private aedWidget parseElement (XmlElement el, aedWidget parent)
		{

			aedApplication.Log.LogMessage (aedLogMessageType.Debug, string.Format(" Parsing element \"{0}\" ", el.Name));

			// Get universal attributes:
			string caption = el.GetAttribute ("caption");

			// get attributes of this element
			aedWidget w = null;
			// Every element's position and size come from its x, y, w and h attributes, even for
			// elements that create no widget.
			aedRect viewRect = new aedRect (Utils.GetShort (el.GetAttribute ("x")),
												Utils.GetShort (el.GetAttribute ("y")),
												Utils.GetShort (el.GetAttribute ("w")),
												Utils.GetShort (el.GetAttribute ("h")));

			// depending on the element type create the widget object
			switch (el.Name.ToLower ())
			{
				case "staticimage":
					w = loadStaticImage (el, parent, viewRect);
					break;
				case "animatedimage":
					w = loadAnimatedImage (el, parent, viewRect);
					break;
				// Only the exact value vertical gives a vertical orientation; any other value, or
				// no attribute, gives horizontal.
				case "slider": // slider OR scrollbar
				case "scrollbar":
					aedApplication.Log.LogMessage (aedLogMessageType.Debug, " Creating slider / scrollbar ");
					// determine orientation:
					aedOrientation orient = (el.GetAttribute ("orientation") == "vertical") ? aedOrientation.Vertical : aedOrientation.Horizontal;
					// A scrollbar is created as aedScrollBar but set up through the aedSlider
					// members.
					aedSlider s = (el.Name.ToLower ().Equals ("slider")) ? new aedSlider (orient) : new aedScrollBar (orient);
					s.Create (parent, viewRect, caption);
					s.SetRange (Utils.GetUInt (el.GetAttribute ("min")),
						Utils.GetUInt (el.GetAttribute ("max")));
					s.Value = Utils.GetUInt (el.GetAttribute ("value"));
					w = s;
					break;
				// A radio button becomes an entry of its parent group, not a widget of its own.
				// Because w stays null, the id, tooltip and tab index handling below is skipped,
				// and a wrong parent or an empty caption drops the element.
				case "radiobutton":
					aedApplication.Log.LogMessage (aedLogMessageType.Debug, " Adding radio button with caption \"" + caption + "\"");
					aedRadioButtonGroup rb = parent as aedRadioButtonGroup;
					if (null == rb || Utils.StringIsNullOrEmpty (caption))
						return null;
					rb.AddButton (caption, el.GetAttribute ("id"));
					break;
				// Only a column of type string is read, ignoring case. Its listboxstringitem
				// children are added by caption here, because w stays null and parseChildElements
				// will not visit them.
				case "listboxcolumn":
					aedListBox lb = parent as aedListBox;
					if (null == lb)
						return null;
					string sType = el.GetAttribute ("type");
					if (sType.Equals ("string", StringComparison.CurrentCultureIgnoreCase))
					{
						foreach (XmlNode eli in el.ChildNodes)
						{
							if (eli is XmlElement && eli.Name.Equals ("listboxstringitem", StringComparison.CurrentCultureIgnoreCase))
								lb.Add (((XmlElement)eli).GetAttribute ("caption"));
						}
					}
					break;
				// Under a menu bar this attaches a top-level menu; under a menu it adds an item
				// whose Child is a new submenu. Either way the new menu is returned so that nested
				// elements attach to it. Under any other parent w stays null and the whole subtree
				// is dropped.
				case "menu":
					aedMenuBar mb = parent as aedMenuBar;
					if (null != mb)
					{
						aedMenu me = new aedMenu ();
						mb.AttachMenu (el.GetAttribute ("caption"), me);
						w = me;
						aedApplication.Log.LogMessage (aedLogMessageType.Debug, " -> Attached menu '" + el.GetAttribute ("caption") + "' ");
					}
					else
					{
						aedMenu m = parent as aedMenu;
						if (null != m)
						{
							// it's a submenu
							//attach this menu to the menu item
							aedMenu submenu = new aedMenu ();

							aedMenuItem mi = new aedMenuItem ();
							mi.ID = el.GetAttribute ("id");
							mi.Caption = el.GetAttribute ("caption");
							mi.Child = submenu;
							m.AddItem (mi);
							w = submenu;
							aedApplication.Log.LogMessage (aedLogMessageType.Debug, " --> Attached submenu '" + el.GetAttribute ("caption") + "' ");
						}
					}
					break;
				// Adds a leaf item with no submenu; under a parent that is not a menu the element
				// is ignored.
				case "menuitem":
					aedMenu imenu = parent as aedMenu;
					if (null == imenu)
						break;
					// create the item and associate with the sdl menu
					aedMenuItem item = new aedMenuItem ();
					item.ID = el.GetAttribute ("id");
					item.Caption = el.GetAttribute ("caption");
					item.Child = null;
					imenu.AddItem (item);
					aedApplication.Log.LogMessage (aedLogMessageType.Debug, " Attached menu item '" + el.GetAttribute ("caption") + "' ");
					break;
				case "comboboxitem":
					aedComboBox cbox = parent as aedComboBox;
					if (null == cbox)
						break;
					cbox.AddItem (el.GetAttribute ("caption"), el.GetAttribute ("value"));
					break;
				// Each of closeable, titlebar and moveable stays on unless the attribute is
				// present and Utils.GetBool reads it as false. Example: closeable="false" alone
				// gives Plain | Titlebar | Moveable. visible is not a flag; a false value hides
				// the window after Create.
				case "window":
					aedWindow win = new aedWindow ();
					int wflags = (int)aedWindowFlags.Plain;
					bool hClose = true, hTitle = true, hMove = true, hVis = true;
					if (!Utils.StringIsNullOrEmpty (el.GetAttribute ("closeable")) && !Utils.GetBool (el.GetAttribute ("closeable")))
						hClose = false;
					if (!Utils.StringIsNullOrEmpty (el.GetAttribute ("titlebar")) && !Utils.GetBool (el.GetAttribute ("titlebar")))
						hTitle = false;
					if (!Utils.StringIsNullOrEmpty (el.GetAttribute ("moveable")) && !Utils.GetBool (el.GetAttribute ("moveable")))
						hMove = false;
					if (!Utils.StringIsNullOrEmpty (el.GetAttribute ("visible")) && !Utils.GetBool (el.GetAttribute ("visible")))
						hVis = false;
					if (hClose)
						wflags |= (int)aedWindowFlags.CloseButton;
					if (hTitle)
						wflags |= (int)aedWindowFlags.Titlebar;
					if (hMove)
						wflags |= (int)aedWindowFlags.Moveable;
					aedApplication.Log.LogMessage (aedLogMessageType.Debug, "Creating window with flags: " + wflags);
					win.Create (parent, viewRect, caption, wflags);
					if (!hVis)
						win.Hide ();
					w = win;
					break;
				case "filmstrip":
					aedFilmStrip fs = new aedFilmStrip ();
					fs.Create (parent, viewRect, string.Empty);
					// A file attribute selects a tile sheet cut by frames, columns, framew and
					// frameh; without one, the frames come from the directory attribute.
					if (!Utils.StringIsNullOrEmpty (el.GetAttribute ("file")))
						fs.LoadTiledImage (Utils.GetAbsoluteFilePath (el.GetAttribute ("file")),
							Utils.GetInt (el.GetAttribute ("frames")),
							Utils.GetInt (el.GetAttribute ("columns")),
							Utils.GetShort (el.GetAttribute ("framew")),
							Utils.GetShort (el.GetAttribute ("frameh")));
					else
						fs.LoadDirectory (Utils.GetAbsoluteFilePath (el.GetAttribute ("directory")));
					w = fs;
					break;
				// Branch order matters: a widget gets only the attributes of the first type it
				// matches, and aedLinkLabel is handled inside the aedStaticText branch.
				default:
					// Create widget for the standard type of the form: aedXXXXX
					w = parseSimpleWidget (el.Name, parent, viewRect, caption);
					// Apply common attributes:
					if (w is aedProgressBar)
						((aedProgressBar)w).PercentValue = Utils.GetByte (el.GetAttribute ("value"));
					else if (w is aedCheckBox)
						((aedCheckBox)w).Checked = Utils.GetBool (el.GetAttribute ("value"));
					else if (w is aedSpinner)
					{
						((aedSpinner)w).SetRange (Utils.GetInt (el.GetAttribute ("min")),
							Utils.GetInt (el.GetAttribute ("max")));
						((aedSpinner)w).Value = Utils.GetInt (el.GetAttribute ("value"));
					}
					else if (w is aedTextBox)
					{
						((aedTextBox)w).PasswordMode = Utils.GetBool (el.GetAttribute ("passwordmode"));
						// A non-positive maxlength leaves the text box's own setting unchanged.
						int maxLen = Utils.GetInt (el.GetAttribute ("maxlength"));
						if (maxLen > 0)
							((aedTextBox)w).MaxLength = maxLen;
					}
					else if (w is aedButton)
					{
						// A font size of 0 keeps the button's current size.
						byte fontSize = Utils.GetByte (el.GetAttribute ("fontsize"));
						if (fontSize > 0)
							((aedButton)w).FontSize = fontSize;
					}
					else if (w is aedStaticText)
					{
						byte f = Utils.GetByte (el.GetAttribute ("fontsize"));
						if (f > 0)
							((aedStaticText)w).FontSize = f;
						// Only center and right are recognised, ignoring case; any other value
						// leaves TextAlign as it was.
						if (el.GetAttribute ("align").Equals ("center", StringComparison.CurrentCultureIgnoreCase))
							((aedStaticText)w).TextAlign = aedJustifications.Center;
						else if (el.GetAttribute ("align").Equals ("right", StringComparison.CurrentCultureIgnoreCase))
							((aedStaticText)w).TextAlign = aedJustifications.Right;
						// Word wrap can only be switched on here, never off.
						bool txtStyleWrap = Utils.GetBool (el.GetAttribute ("wordwrap"));
						if (txtStyleWrap)
							((aedStaticText)w).WordWrap = txtStyleWrap;
						if (w is aedLinkLabel)
							((aedLinkLabel)w).URL = el.GetAttribute ("url");
					}
					break;
			}

			// Apply common attributes:
			if (null != parent && !parent.IsVisible && null != w)
				w.Hide ();	// inherited visibility
			// The ID is always assigned, as an empty string when the attribute is absent; tooltip
			// and tab index are set only when given.
			if (null != w)
			{
				w.ID = el.GetAttribute ("id");
				if (!Utils.StringIsNullOrEmpty (el.GetAttribute ("tooltip")))
					w.ToolTipText = el.GetAttribute ("tooltip");
				if (!Utils.StringIsNullOrEmpty (el.GetAttribute ("tabindex")))
					w.TabIndex = Utils.GetInt (el.GetAttribute ("tabindex"));
			}

			return w;
		}

		/// <summary>
		/// parses a simple XML element to create widget controls
		/// </summary>
		/// <param name="widgetTypeName"></param>
		/// <returns>New widget or null</returns>
		private aedWidget parseSimpleWidget (string widgetTypeName, aedWidget parent,
																aedRect position, string caption)
		{
			// Searches the assembly that defines aedWidget, ignoring case, so an element named
			// button resolves to aedButton.
			Assembly a = Assembly.GetAssembly (typeof (aedWidget));
			Type wType;
			wType = a.GetType ("CyneRix.SDLWinMgr.aedGUI.aed" + widgetTypeName, false, true);

			aedApplication.Log.LogMessage (aedLogMessageType.Debug, string.Format(" --> type \"aed{0}\" {1}found at position {2} ",
				widgetTypeName, (wType == null ? "not " : ""), position.ToString ()));

			// Unknown names and types not derived from aedWidget give null, so the element and its
			// children are skipped.
			if (wType == null || !typeof (aedWidget).IsAssignableFrom (wType))
				return null;

			// GetConstructors returns constructors in no set order, so this works when the type's
			// only public constructor takes no arguments; a constructor with parameters makes
			// Invoke throw.
			aedWidget widget = (aedWidget)wType.GetConstructors ()[0].Invoke (new object[] { });
			widget.Create (parent, position, caption);
			return widget;
		}

		/// <summary>
		/// The widget is created even when the image cannot be loaded; it is then left without an
		/// image.
		/// </summary>
		private aedWidget loadStaticImage (XmlElement el, aedWidget parent, aedRect position)
		{
			aedApplication.Log.LogMessage (aedLogMessageType.Debug, " Creating static image ");
			// Create widget:
			aedStaticImage si = new aedStaticImage ();
			si.Create (parent, position, string.Empty);

			IntPtr loadedSf = loadImageFile (el.GetAttribute ("value"));
			if (loadedSf != IntPtr.Zero)
			{
				aedApplication.Log.LogMessage (aedLogMessageType.Debug, " --> Static image loaded successfully! ");
				IntPtr optimizedSf = IntPtr.Zero;
				// With colorkey the image is converted without an alpha channel, because
				// transparency comes from the key colour; otherwise per-pixel alpha is kept.
				if (Utils.GetBool (el.GetAttribute ("colorkey")))
				{
					optimizedSf = Sdl.SDL_DisplayFormat (loadedSf);
				}
				else
				{
					optimizedSf = Sdl.SDL_DisplayFormatAlpha (loadedSf);
				}
				// Frees the loaded surface once the converted copy exists.
				Sdl.SDL_FreeSurface (loadedSf);

				// Apply any transparency:
				applyColorKeyTransparency (el, optimizedSf);

				// Apply and display the final image:
				si.Image = new aedImage (optimizedSf);
			}
			return si;
		}
		private aedWidget loadAnimatedImage (XmlElement el, aedWidget parent, aedRect position)
		{
			// Create widget:
			aedAnimatedImage ai = new aedAnimatedImage ();
			ai.Create (parent, position, string.Empty);

			// Load frames of animation:
			IntPtr loadedSf = loadImageFile (el.GetAttribute ("value"));
			if (loadedSf != IntPtr.Zero)
			{
				aedApplication.Log.LogMessage (aedLogMessageType.Debug, " --> Animated image loaded successfully! ");

				IntPtr optimizedSf = IntPtr.Zero;
				if (Utils.GetBool (el.GetAttribute ("colorkey")))
					optimizedSf = Sdl.SDL_DisplayFormat (loadedSf);
				else
					optimizedSf = Sdl.SDL_DisplayFormatAlpha (loadedSf);
				Sdl.SDL_FreeSurface (loadedSf);

				// Apply any transparency:
				applyColorKeyTransparency (el, optimizedSf);

				// Get frames from tile sheet (copied with their alpha, not blended onto the empty frames):
				Sdl.SDL_SetAlpha (optimizedSf, 0, 255);
				aedImageBank bank = new aedImageBank ();
				// topoffset skips that many pixel rows at the top of the sheet.
				int offsetYStart = Utils.GetInt (el.GetAttribute ("topoffset"));
				int frames = Utils.GetInt (el.GetAttribute ("frames"));
				int columns = Utils.GetInt (el.GetAttribute ("columns"));
				// Without a columns attribute, the column count is the sheet width divided by the
				// frame width, and at least 1. Example: a 256-pixel sheet with 64-pixel frames
				// gives 4 columns.
				if (columns == 0)
					columns = Math.Max (1, Utils.GetRectFromSurface (optimizedSf).w / ai.Position.Width);
				// Frame f is read from column f % columns and row f / columns, shifted down by
				// topoffset. Example with columns=4, 64x48 frames and topoffset 10: frame 5 comes
				// from (64, 58). A frames value of 0 leaves the bank empty.
				for (int f = 0; f < frames; f++)
				{
					short sx = Utils.GetShort (f % columns * ai.Position.Width);
					short sy = Utils.GetShort (f / columns * ai.Position.Height + offsetYStart);
					Sdl.SDL_Rect currSrcRect = new Sdl.SDL_Rect (sx, sy, ai.Position.Width, ai.Position.Height);
					Sdl.SDL_Rect currDstRect = new Sdl.SDL_Rect (0, 0, ai.Position.Width, ai.Position.Height);
					aedImage img = new aedImage ();
					// Each frame gets a surface of its own at the application's bits per pixel, so
					// it outlives the sheet freed below.
					img.Surface = DrawLibs.CreateSurface (0, ai.Position.Width, ai.Position.Height);
					Sdl.SDL_BlitSurface (optimizedSf, ref currSrcRect, img.Surface, ref currDstRect);
					bank.AddImage (img);
				}
				ai.ImageBank = bank;

				parent.AddWidget (ai);

				// Set autoanimation for inherited widget:
				ai.AutoAnimate = Utils.GetBool (el.GetAttribute ("autoanimate"));

				Sdl.SDL_FreeSurface (optimizedSf);
				aedApplication.Log.LogMessage (aedLogMessageType.Debug, "Animated image frames loaded!");
			}
			return ai;
		}
		/// <summary>
		/// Returns IntPtr.Zero for an empty path or a missing file, and callers treat that as no
		/// image.
		/// </summary>
		private IntPtr loadImageFile (string imgPath)
		{
			if (!Utils.StringIsNullOrEmpty (imgPath) && File.Exists (Utils.GetAbsoluteFilePath (imgPath)))
			{
				return SdlImage.IMG_Load (Utils.GetAbsoluteFilePath (imgPath));
			}
			else
			{
				return IntPtr.Zero;
			}
		}

		/// <summary>
		/// The key colour comes from key_r, key_g and key_b, mapped to the surface's format. Pixels
		/// matching it are skipped when the surface is blitted, and RLEACCEL has SDL run-length
		/// encode the surface for faster blits.
		/// </summary>
		private void applyColorKeyTransparency (XmlElement el, IntPtr surface)
		{
			// Apply transparency if set:
			if (Utils.GetBool (el.GetAttribute ("colorkey")))
			{
				byte keyRed = Utils.GetByte (el.GetAttribute ("key_r"));
				byte keyGreen = Utils.GetByte (el.GetAttribute ("key_g"));
				byte keyBlue = Utils.GetByte (el.GetAttribute ("key_b"));
				int colorKey = Sdl.SDL_MapRGB (Utils.GetSurfaceObjectFromPointer (surface).format, keyRed, keyGreen, keyBlue);
				Sdl.SDL_SetColorKey (surface, Sdl.SDL_SRCCOLORKEY | Sdl.SDL_RLEACCEL, colorKey);
			}
		}

	#region IDisposable Members

		/// <summary>
		/// Drops only the XmlDocument reference; the widgets and surfaces created by a load are not
		/// touched.
		/// </summary>
		public void Dispose ()
		{
			Dispose (true);
		}

		protected virtual void Dispose (bool isDisposing)
		{
			if (isDisposing)
			{
				xDoc = null;
			}
		}

	#endregion
	}
}
