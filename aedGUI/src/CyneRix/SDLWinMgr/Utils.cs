using System;
using System.Runtime.InteropServices;
using System.IO;
using CyneRix.SDLWinMgr.aedGUI;

namespace CyneRix.SDLWinMgr
{
    /// <summary>
    /// Utils.cs - Set of shared utility functions to aide aedHUD project, mainly for conversions and defaults.
    /// </summary>
    public class Utils
    {
        //Cached path is used because we continuously call Utils.GetAbsoluteFilePath(), property is
        //set the first-time the method is called.
        private static String cachedBaseFilePath = String.Empty;
        
        /// <summary>
        /// Returns SDL_Rect structure from SDL surface passed in.
        /// </summary>
        /// <param name="surface">(SDL_Surface native pointer)</param>
        /// <returns>(SDL_Rect structure)</returns>
        public static Tao.Sdl.Sdl.SDL_Rect GetRectFromSurface(IntPtr surface) {
            // This method returns a rect that corresponds to the size of the surface passed in.
            return Utils.GetRectFromSurface(GetSurfaceObjectFromPointer(surface));
        }

        /// <summary>
        /// Returns SDL_Rect structure from SDL_Surface structure passed in.
        /// </summary>
        /// <param name="surface">The SDL_Surface to read dimensions with</param>
        /// <returns>An SDL_Rect object with it's width / height set to be that of SDL_Surface.</returns>
        public static Tao.Sdl.Sdl.SDL_Rect GetRectFromSurface(Tao.Sdl.Sdl.SDL_Surface s)
        {
            // Construct an SDL_Rect object with the dimensions of the SDL_Surface object.
            Tao.Sdl.Sdl.SDL_Rect rect;
            // The rect always starts at the origin. Width and height are cast to Int16, so sizes
            // above 32767 wrap to negative values.
            rect.x = 0;
            rect.y = 0;
            rect.w = (Int16)s.w;
            rect.h = (Int16)s.h;

            return rect;
        }

        /// <summary>
        /// Returns SDL_Surface Structure from native pointer.
        /// </summary>
        /// <param name="surface">(IntPtr to SDL_Surface Structure)</param>
        /// <returns>(SDL_Surface Structure)</returns>
        public static Tao.Sdl.Sdl.SDL_Surface GetSurfaceObjectFromPointer(IntPtr surface) {
            // On 32-bit processes the managed struct layout matches SDL's, so it can be marshalled
            // in one call.
            if (IntPtr.Size == 4)
                return (Tao.Sdl.Sdl.SDL_Surface)Marshal.PtrToStructure(surface, typeof(Tao.Sdl.Sdl.SDL_Surface));

            // Tao.Sdl packs SDL_Surface as on 32-bit platforms; read the fields at their 64-bit offsets.
            Tao.Sdl.Sdl.SDL_Surface s = new Tao.Sdl.Sdl.SDL_Surface();
            s.flags = Marshal.ReadInt32(surface, 0);
            // Pointer fields are 8-byte aligned on 64-bit. So format starts at 8, after the 4-byte
            // flags and 4 bytes of padding.
            s.format = Marshal.ReadIntPtr(surface, 8);
            s.w = Marshal.ReadInt32(surface, 16);
            s.h = Marshal.ReadInt32(surface, 20);
            // pitch is 16 bits wide at 24. The next pointer, pixels, is aligned up to 32.
            s.pitch = Marshal.ReadInt16(surface, 24);
            s.pixels = Marshal.ReadIntPtr(surface, 32);
            s.offset = Marshal.ReadInt32(surface, 40);
            return s;
        }

        /// <summary>
        /// Accept aedButtonType converts to correct out aedArrowType if appropriate.
        /// </summary>
        /// <param name="type">aedButtonType</param>
        /// <returns>aedArrowType</returns>
        public static CyneRix.SDLWinMgr.aedGUI.aedArrowTypes GetArrowTypeFromButtonType(CyneRix.SDLWinMgr.aedGUI.aedButtonTypes type) {
            // Only the four arrow button types have an arrow direction. Round and Square reach the
            // throw below.
            if (type == CyneRix.SDLWinMgr.aedGUI.aedButtonTypes.ButtonArrowUp) {
                return CyneRix.SDLWinMgr.aedGUI.aedArrowTypes.ArrowUp;
            } else if (type == CyneRix.SDLWinMgr.aedGUI.aedButtonTypes.ButtonArrowDown) {
                return CyneRix.SDLWinMgr.aedGUI.aedArrowTypes.ArrowDown;
            } else if (type == CyneRix.SDLWinMgr.aedGUI.aedButtonTypes.ButtonArrowLeft) {
                return CyneRix.SDLWinMgr.aedGUI.aedArrowTypes.ArrowLeft;
            } else if (type == CyneRix.SDLWinMgr.aedGUI.aedButtonTypes.ButtonArrowRight) {
                return CyneRix.SDLWinMgr.aedGUI.aedArrowTypes.ArrowRight;
            } else {
                throw new Exception("You called GetArrowTypeFromButtonType() when you should not have!");
            }
        }

        /// <summary>
        /// Combines two alpha values right-shifted by 8.
        /// </summary>
        /// <param name="a">alpha component a</param>
        /// <param name="b">alpha component b</param>
        /// <returns>combined alpha value</returns>
        public static byte ProcessAlpha(int a, int b)
        {
            // We multiply a and b and then shift them 8 bits to the right to effectively merge the alpha components.
            // Then, we apply a 255 bitmask to the resulting shifted value to prevent overflow (games folks 101).
            return (byte)((((uint)a * b) >> 8) & 255);
        }

        /// <summary>
        /// Accepts object converts to integer in base 10 if appropriate.
        /// </summary>
        /// <param name="o">Object to convert to integer in base 10.</param>
        /// <returns>Integer base 10</returns>
        public static Int32 GetInt(Object o)
        {
            return GetInt(o, 10);
        }

        /// <summary>
        /// Accepts object converts to integer in argument fromBase if appropriate.
        /// </summary>
        /// <param name="o">Object to convert.</param>
        /// <param name="fromBase">Any appropriate base</param>
        /// <returns>Integer in argument base.</returns>
        public static Int32 GetInt(Object o, int fromBase)
        {
            // Any failure returns 0, whether from a null object, bad digits, overflow, or a base
            // other than 2, 8, 10 or 16. So 0 cannot be told apart from a parsed "0".
            Int32 retVal = 0;

            try
            {
                // With base 16, Convert reads the text as a two's complement bit pattern.
                // "FFFFFFFF" gives -1, and a leading "0x" is accepted.
                retVal = Convert.ToInt32(o.ToString(), fromBase);
            }
            catch (Exception exp)
            {
                retVal = 0;
            }

            return retVal;
		}

		/// <summary>
		/// Accepts object converts to Unsigned integer in Decimal if appropriate.
		/// </summary>
		/// <param name="o"></param>
		/// <returns>Unsigned Integer in Decimal</returns>
		public static UInt32 GetUInt(Object o)
		{
			return GetUInt(o, 10);
		}

		/// <summary>
		/// Accepts object converts to unsigned integer in argument fromBase if appropriate.
		/// </summary>
		/// <param name="o">Object to convert.</param>
		/// <param name="fromBase">Any appropriate base</param>
		/// <returns>Unsigned Integer in argument base.</returns>
		public static UInt32 GetUInt(Object o, int fromBase)
		{
			UInt32 retVal = 0;

			try
			{
				// Text with a minus sign, such as "-1", overflows and returns 0.
				retVal = Convert.ToUInt32(o.ToString(), fromBase);
			}
			catch (Exception exp)
			{
				retVal = 0;
			}

			return retVal;
		}

        /// <summary>
        /// Accepts object converts to Int16 if appropriate.
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>Int16</returns>
        public static Int16 GetShort(Object o)
        {
            Int16 retVal = 0;

            try
            {
                // A null object converts to 0. A fractional number rounds to the nearest even
                // value, so 2.5 gives 2. Text outside -32768..32767 fails and returns 0.
                retVal = Convert.ToInt16(o);
            }
            catch (Exception exp)
            {
                retVal = 0;
            }

            return retVal;
        }


        /// <summary>
        /// Accepts object converts to UInt16 if appropriate.
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>UInt16</returns>
        public static UInt16 GetUShort(Object o)
        {
            UInt16 retVal = 0;

            try
            {
                // Negative or too-large values fail and return 0.
                retVal = Convert.ToUInt16(o);
            }
            catch (Exception exp)
            {
                retVal = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Accepts object converts to Byte if appropriate.
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>Byte</returns>
        public static byte GetByte(Object o)
        {
            byte retVal = 0;

            try
            {
                // On failure the initial 0 is kept, because the catch is empty.
                retVal = Convert.ToByte(o);
            }
            catch (Exception exp)
            {
            }

            return retVal;
        }


        /// <summary>
        /// Accepts object converts to boolean if appropriate.
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>boolean</returns>
        public static Boolean GetBool(Object o)
        {
            Boolean retVal = false;

            try
            {
                // A char is true only when it is '1'; any other char is false. Convert.ToBoolean
                // would throw for a char. Strings must be "True" or "False", in any case, so the
                // string "1" yields false.
                if (o.GetType() == typeof(char))
                {
                    retVal = ((char)o == '1') ? true : false;
                }
                else
                {
                    retVal = Convert.ToBoolean(o);
                }


            }
            catch (Exception exp)
            {
                retVal = false;
            }

            return retVal;

        }


        /// <summary>
        /// Accepts object converts to Float if appropriate.
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>Single</returns>
        public static Single GetFloat(Object o)
        {
            Single retVal = 0F;

            try
            {
                // String input is parsed with the current culture, so the decimal separator
                // depends on the machine settings.
                retVal = Convert.ToSingle(o);
            }
            catch (Exception exp)
            {
                retVal = 0F;
            }

            return retVal;

        }

		/// <summary>
		/// Accepts object converts to string.
		/// </summary>
		/// <param name="o">Object</param>
		/// <returns>String</returns>
		public static String GetString(Object o)
		{
			String retVal = String.Empty;

			try
			{
				// Convert.ToString returns an empty string for null.
				retVal = Convert.ToString(o);
			}
			catch (Exception exp)
			{
				retVal = String.Empty;
			}

			return retVal;
		}

		/// <summary>
		/// Accepts and objects converts to a character if possible.
		/// </summary>
		/// <param name="o">Object to convert.</param>
		/// <returns>Char</returns>
		public static Char GetChar(Object o)
		{
			// '_' is returned for null, empty or unconvertible input.
			Char retVal = '_';

			try
			{
				// Convert object to string representation.
				String value = GetString(o);
				
				// If the object is an empty string, we should not convert this to a character.
				if (StringIsNullOrEmpty(value))
					throw new FormatException("Utils.GetChar() unable to locate any characters in this object.");

				// Convert the string to a char.
				retVal = Convert.ToChar(value[0]);
			}
			catch (Exception exp)
			{
				retVal = '_';
			}

			return retVal;
		}

        /// <summary>
        /// Returns DateTime for dates in DB stored as... 2011-02-10 12:38:40 (Without the AM/PM specifier)
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(Object o)
        {
            DateTime dTime = DateTime.MinValue;

            try
            {
                // String input is parsed with the current culture. DateTime.MinValue marks a
                // failed parse.
                dTime = Convert.ToDateTime(o);
            }
            catch(Exception exp)
            {
                dTime = DateTime.MinValue;
            }

            return dTime;
        }

        /// <summary>
        /// Returns DateTime as string with specified format.
        /// </summary>
        /// <param name="o">Date Time Value</param>
        /// <returns></returns>
        public static String GetDateTimeAsString(Object o)
        {
            // A date that really equals DateTime.MinValue is also returned as an empty string.
            DateTime dTime = Utils.GetDateTime(o);

            // If o can't be parsed, just return empty string.
            if (dTime == DateTime.MinValue)
                return String.Empty;

            return dTime.ToString(Constants.DateTimeFormat);
        }

        /// <summary>
        /// Accepts object converts to double if appropriate.
        /// </summary>
        /// <param name="o">Object</param>
        /// <returns>Double</returns>
        public static Double GetDouble(Object o)
        {
            Double retVal = 0D;

            try
            {
                retVal = Convert.ToDouble(o);
            }
            catch (Exception exp)
            {
                retVal = 0D;
            }

            return retVal;
        }

		/// <summary>
		/// Checks whether string given is null or empty.
		/// </summary>
		/// <param name="inputValue">String to inspect.</param>
		/// <returns>True/False</returns>
		public static Boolean StringIsNullOrEmpty(String inputValue)
		{
			return inputValue == String.Empty || inputValue == null;
		}

        /// <summary>
        /// Opens any given hyperlink in the platform's default browser.
        /// </summary>
        /// <param name="address">Hyperlink</param>
        public static void OpenHyperlink(String address) 
        {

            try
            {
                // This is very OS specific, if we detect Windows machine, we will use the registry key to
                // fetch the user's default browser and use that to open the URL.
                if (Environment.OSVersion.Platform.ToString().StartsWith("Win"))
                {
                    // Read the default browser's command and strip it down to the executable path.
                    String browserPath = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"HTTP\shell\open\command", false).GetValue(null).ToString();
                    // The whole command is lowercased and all quotes are removed before the
                    // executable path is cut out.
                    browserPath = browserPath.ToLower().Replace("\"", "");

                    // The registry command usually carries arguments after the executable.
                    // Everything after the last ".exe" is cut. For example, c:\dir\b.exe -- %1
                    // becomes c:\dir\b.exe. With no ".exe" present, only the first 3 characters
                    // are kept, File.Exists then fails, and iexplore is used.
                    if (!browserPath.EndsWith("exe"))
                        browserPath = browserPath.Substring(0, browserPath.LastIndexOf(".exe") + 4);

                    // Fall back to Internet Explorer when no usable browser path was found.
                    if (StringIsNullOrEmpty(browserPath) || !File.Exists(browserPath))
                        browserPath = "iexplore";

                    // Pass the address as a single quoted argument.
                    System.Diagnostics.Process.Start(browserPath, "\"" + GetString(address).Replace("\"", "%22") + "\"");
                    aedApplication.Log.LogMessage(aedLogMessageType.Notice, "Windows machine starting default browser: " + browserPath);
                }
                else
                {
                    // On other platforms the address is handed straight to Process.Start.
                    System.Diagnostics.Process.Start(address);
                }

            }
            catch (Exception exp)
            {
                // A missing registry key, a failed process start or any other error is only logged
                // here, never rethrown.
                aedApplication.Log.LogMessage(aedLogMessageType.Error, "Unable to open hyperlink: " + exp);
            }
        }

		/// <summary>
		/// Returns the absolute path to aedapplication's base directory.
		/// </summary>
		/// <returns>Base directory path</returns>
        public static String GetAbsoluteFilePath()
        {
            return GetAbsoluteFilePath(String.Empty);
        }

		/// <summary>
		/// Returns the combination of absolute path prepended to file passed in argument.
		/// </summary>
		/// <param name="filePath">The file name and it's relative path</param>
		/// <returns>Combination of absolute path prepended to filepath</returns>
        public static String GetAbsoluteFilePath(String filePath)
        {
            // CachedBaseFilePath is set the first-time this method is called.
            if (StringIsNullOrEmpty(cachedBaseFilePath))
            {
                // The working directory is read only once. Later changes to the current directory
                // do not affect the result. In filePath, '|' stands for the directory separator. A
                // path that already starts with the base is returned unchanged. With base /app,
                // "img|a.png" gives /app/img/a.png.
                cachedBaseFilePath = Directory.GetCurrentDirectory();
            }

            // Now merge data together to form the appropriate full path.
            String fullPath = cachedBaseFilePath + Path.DirectorySeparatorChar.ToString();

            // If we only wish the base-file path, return that.
            if (StringIsNullOrEmpty(filePath))
                return fullPath;

            // Check for mock-compatible strings to convert to real-world directory separator.
            if (filePath.Contains("|"))
                filePath = filePath.Replace('|', Path.DirectorySeparatorChar);

            // Concat base-file path to filePath and return.
            return (filePath.StartsWith(fullPath) == false) ? fullPath + filePath : filePath;
        }
    }
}
