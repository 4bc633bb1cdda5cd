/*
 * Holds the colour palette, default font and progress-bar setting that widgets read; aedTextBox,
 * for one, uses DisabledTextColor and SelectedTextColor. Both constructors first fill every field
 * with built-in values through loadDefaultTheme. LoadTheme then overwrites them from a .thm XML
 * file, so any colour the file leaves out keeps its default. Each colour element is resolved
 * either by name to a public static field of aedColor or from explicit red, green, blue and alpha
 * attributes. setColor then stores it in the field named by the element.
 */
using System;
using System.IO;
using System.Xml;

namespace CyneRix.SDLWinMgr.aedGUI {
    public sealed class aedTheme {

        #region Theme Variables
        /// <summary>
        /// Primary font color.
        /// </summary>
        private aedColor defaultTextColor;

        /// <summary>
        /// Color used to render text when an object is disabled.
        /// </summary>
        private aedColor disabledTextColor;

        /// <summary>
        /// Color used to render selected text.
        /// </summary>
        private aedColor selectedTextColor;

        /// <summary>
        /// Color used to render window title text.
        /// </summary>
        private aedColor windowTitleTextColor;

        /// <summary>
        /// Default color used in buttons. The top of the gradient.
        /// </summary>
        private aedColor colorButtonNormal1;

        /// <summary>
        /// Default color used in buttons. The bottom of the gradient.
        /// </summary>
        private aedColor colorButtonNormal2;

        /// <summary>
        /// Default color used in pushed buttons. The top of the gradient.
        /// </summary>
        private aedColor colorButtonPushed1;

        /// <summary>
        /// Default color used in pushed buttons. The bottom of the gradient.
        /// </summary>
        private aedColor colorButtonPushed2;

        /// <summary>
        /// Default color used in focused buttons. The top of the gradient.
        /// </summary>
        private aedColor colorButtonOver1;

        /// <summary>
        /// Default color used in focused buttons. The bottom of the gradient.
        /// </summary>
        private aedColor colorButtonOver2;

        /// <summary>
        /// These colours, like the ones above, get a value in loadDefaultTheme and can be replaced
        /// by an element of the same name, matched without regard to case, under theme/colors.
        /// </summary>
        private aedColor colorGradientTop;
        private aedColor colorGradientBottom;
        private aedColor colorSliderGradientTop;
        private aedColor colorSliderGradientBottom;
        private aedColor colorDefaultWidgetBackground;
        private aedColor defaultWindowBackgroundColor;
        private aedColor disabledWidgetColor;
        private aedColor enabledWidgetColor;
        private aedColor windowTitleColor;
        #endregion
        /// <summary>
        /// Stays empty unless a theme file or the setter supplies a name; the getter then falls
        /// back to the application's default font.
        /// </summary>
        private string defaultFontName = String.Empty;
        /// <summary>
        /// 12 until a theme file's defaultfont size replaces it.
        /// </summary>
        private byte defaultFontSize = 12;
        private bool progressBarSolid = true;
        private aedThemeInfo themeInfo;

        public aedColor DefaultTextColor { get { return defaultTextColor; } }

        public aedColor DisabledTextColor { get { return disabledTextColor; } }

        public aedColor SelectedTextColor { get { return selectedTextColor; } }

        public aedColor WindowTitleTextColor { get { return windowTitleTextColor; } }

        public aedColor ColorButtonNormal1 { get { return colorButtonNormal1; } }

        public aedColor ColorButtonNormal2 { get { return colorButtonNormal2; } }

        public aedColor ColorButtonPushed1 { get { return colorButtonPushed1; } }

        public aedColor ColorButtonPushed2 { get { return colorButtonPushed2; } }

        public aedColor ColorButtonOver1 { get { return colorButtonOver1; } }

        public aedColor ColorButtonOver2 { get { return colorButtonOver2; } }

        public aedColor ColorGradientTop { get { return colorGradientTop; } }

        public aedColor ColorGradientBottom { get { return colorGradientBottom; } }

        public aedColor ColorSliderGradientBottom { get { return colorSliderGradientBottom; } }

        public aedColor ColorSliderGradientTop { get { return colorSliderGradientTop; } }

        public aedColor ColorDefaultWidgetBackground { get { return colorDefaultWidgetBackground; } }
        public aedColor DefaultWindowBackgroundColor { get { return defaultWindowBackgroundColor; } }

        public aedColor DisabledWidgetColor { get { return disabledWidgetColor; } }

        public aedColor EnabledWidgetColor { get { return enabledWidgetColor; } }

        public aedColor WindowTitleColor { get { return windowTitleColor; } }

        public string DefaultFontName {
            get {
                // Setting null or empty makes the getter fall back to the application default
                // again.
                if (Utils.StringIsNullOrEmpty(defaultFontName)) {
                    return aedApplication.DefaultFontName;
                } else {
                    return defaultFontName;
                }
            }
            set { defaultFontName = value; }
        }

        /// <summary>
        /// Read-only here; only LoadTheme changes the size.
        /// </summary>
        public byte DefaultFontSize { get { return defaultFontSize; } }
        public bool ProgressBarSolid { get { return progressBarSolid; } set { progressBarSolid = value; } }

        public aedThemeInfo ThemeInfo { get { return themeInfo; } }


        /// <summary>
        /// Creates a default theme.
        /// </summary>
        public aedTheme() {
            // Gives the built-in theme without touching the file system.
            loadDefaultTheme();
        }

        public aedTheme(string file) {
            // Defaults are loaded first so elements the file omits keep them; any exception from
            // LoadTheme leaves the constructor.
            loadDefaultTheme();
            LoadTheme(file);
        }

        /// <summary>
        /// Every built-in colour is fully opaque (alpha 255). Named colours come through Clone(),
        /// and the rest are built with new.
        /// </summary>
        private void loadDefaultTheme() {
            themeInfo.Name = "default";
            themeInfo.Author = "The aedGUI Team";
            themeInfo.Description = "This is the default aedGUI theme";
            themeInfo.FileName = "default.thm";
            defaultTextColor = aedColor.Black.Clone();
            selectedTextColor = new aedColor(0, 0, 255, 255);
            disabledTextColor = new aedColor(130, 130, 130, 255);
            windowTitleTextColor = new aedColor(230, 230, 0, 255);
            // Buttons 1 and 2 are for the gradient for a button
            // in a "normal" non-disabled state. 255 = Solid White
            colorButtonNormal1 = aedColor.White.Clone();
            colorButtonNormal2 = new aedColor(200, 200, 200, 255);

            // Pushed buttons are lighter (more grey than white) in nature
            colorButtonPushed1 = new aedColor(170, 170, 170, 255);
            colorButtonPushed2 = new aedColor(200, 200, 200, 255);

            // Similarly, default buttons are just a "lighter" version of 
            // standard buttons. Solid white like the top of colorButton1.
            colorButtonOver1 = aedColor.White.Clone();
            colorButtonOver2 = new aedColor(226, 222, 218, 255);// White3
            colorGradientTop = new aedColor(80, 150, 0, 255);
            colorGradientBottom = new aedColor(100, 220, 100, 255);
            colorSliderGradientTop = new aedColor(21, 45, 72, 255);
            colorSliderGradientBottom = new aedColor(21, 178, 242, 255);
            colorDefaultWidgetBackground = new aedColor(240, 240, 240, 255);
            enabledWidgetColor = new aedColor(80, 80, 255, 255);
            disabledWidgetColor = aedColor.Black.Clone();
            defaultWindowBackgroundColor = new aedColor(240, 240, 240, 255);
            windowTitleColor = new aedColor(80, 100, 240, 255);
        }
        public void LoadTheme(string file) {

            // The name gains ".thm" when it lacks it ("dark" becomes "dark.thm"). If that is not
            // found as given, a second path is built by Utils.GetAbsoluteFilePath from the
            // "themes|" prefix. If that is missing too, the error is logged and FileLoadException
            // is thrown.
            string fileName = file;

            if (!fileName.EndsWith(".thm")) {
                fileName += ".thm";
            }
            if (!File.Exists(fileName)) {
                fileName = Utils.GetAbsoluteFilePath(@"themes|" + fileName);
            }
            if (!File.Exists(fileName)) {
                aedApplication.Log.LogMessage(aedLogMessageType.Error, "Couldn't load theme " + fileName + ". File not found.");
                throw
                    new FileLoadException("Can't find file: " + fileName);
            }

            // Prepare the document
            XmlDocument doc = new XmlDocument();
            // With no resolver, XmlDocument fetches no external resources, such as a DTD or
            // entities, that the file refers to.
            doc.XmlResolver = null;
            doc.Load(fileName);

            // Read theme information
            themeInfo.Author = doc.SelectSingleNode("theme").Attributes["author"].Value;
            themeInfo.Name = doc.SelectSingleNode("theme").Attributes["name"].Value;
            themeInfo.Description = doc.SelectSingleNode("theme").Attributes["description"].Value;
            // Keeps only the text after the last directory separator, so a path ending in
            // "themes/dark.thm" stores "dark.thm" where '/' is the separator.
            string patchedFile = fileName;
            if (patchedFile.IndexOf(Path.DirectorySeparatorChar) > -1) {
                patchedFile = patchedFile.Substring(patchedFile.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            }
            themeInfo.FileName = patchedFile;

            // Read font settings
            defaultFontName = doc.SelectSingleNode("theme/defaultfont").Attributes["name"].Value;
            defaultFontSize = Convert.ToByte(doc.SelectSingleNode("theme/defaultfont").Attributes["size"].Value);
            XmlNode settings = doc.SelectSingleNode("theme/settings");
            // The settings element is optional; without it progressBarSolid keeps its current
            // value.
            if (settings != null) {
                progressBarSolid = Utils.GetBool(((XmlElement)settings).GetAttribute("progressBarSolid"));
            }

            // Read in the settings
            foreach (XmlNode node in doc.SelectSingleNode("theme/colors").ChildNodes) {
                if (!(node is XmlElement)) {
                    continue;
                }
                aedColor tmpColor = new aedColor();
                if (node.Attributes["name"] != null) {
                    System.Reflection.FieldInfo fi;
                    Type clrType = typeof(aedColor);
                    // A named colour is lower-cased and then its first letter capitalised
                    // ("DARKRED" becomes "Darkred"), then looked up as a public static field of
                    // aedColor. An unknown name logs an error and yields opaque black. An empty
                    // name throws on colorName[0].
                    string colorName = node.Attributes["name"].Value.ToLower();
                    colorName = colorName[0].ToString().ToUpper() + colorName.Substring(1);
                    if (clrType.GetField(colorName, System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.Static) == null) {
                        aedApplication.Log.LogMessage(aedLogMessageType.Error,
                            @"Could not find named color '" + colorName + @"' for node '" + node.Name + @"'.");
                        tmpColor.SetAllColors(0, 0, 0, 255);
                    } else {
                        fi = clrType.GetField(colorName, System.Reflection.BindingFlags.Public |
                            System.Reflection.BindingFlags.Static);
                        tmpColor = (aedColor)fi.GetValue(null);
                        aedApplication.Log.LogMessage(aedLogMessageType.Notice, "Color name '" + colorName + "' resolved to: " + tmpColor.ToString());
                    }
                } else {
                    // Without a name, all four of red, green, blue and alpha are required, each
                    // 0..255.
                    tmpColor.RedValue = Convert.ToByte(node.Attributes["red"].Value);
                    tmpColor.GreenValue = Convert.ToByte(node.Attributes["green"].Value);
                    tmpColor.BlueValue = Convert.ToByte(node.Attributes["blue"].Value);
                    tmpColor.Alpha = Convert.ToByte(node.Attributes["alpha"].Value);
                }
                // The element's own name picks the field; for example, a colour element named
                // windowtitlecolor sets windowTitleColor.
                setColor(node.Name, tmpColor);
            }

        }
        private void setColor(string fieldName, aedColor color) {
            // Matches without regard to case. An unknown element name is ignored and its colour
            // discarded, and when a name repeats, the last element wins.
            switch (fieldName.ToLower()) {
                case "defaulttextcolor": defaultTextColor = color; break;
                case "disabledtextcolor": disabledTextColor = color; break;
                case "selectedtextcolor": selectedTextColor = color; break;
                case "windowtitletextcolor": windowTitleTextColor = color; break;
                case "colorbuttonnormal1": colorButtonNormal1 = color; break;
                case "colorbuttonnormal2": colorButtonNormal2 = color; break;
                case "colorbuttonpushed1": colorButtonPushed1 = color; break;
                case "colorbuttonpushed2": colorButtonPushed2 = color; break;
                case "colorbuttonover1": colorButtonOver1 = color; break;
                case "colorbuttonover2": colorButtonOver2 = color; break;
                case "colorgradienttop": colorGradientTop = color; break;
                case "colorgradientbottom": colorGradientBottom = color; break;
                case "colorslidergradienttop": colorSliderGradientTop = color; break;
                case "colorslidergradientbottom": colorSliderGradientBottom = color; break;
                case "colordefaultwidgetbackground": colorDefaultWidgetBackground = color; break;
                case "enabledwidgetcolor": enabledWidgetColor = color; break;
                case "disabledwidgetcolor": disabledWidgetColor = color; break;
                case "defaultwindowbackgroundcolor": defaultWindowBackgroundColor = color; break;
                case "windowtitlecolor": windowTitleColor = color; break;
            }
        }
    }
}
