/*
 * A single-line editable text widget built on aedStaticText. Mouse messages place the caret and
 * drag out a selection, and key messages move the caret, edit, filter, copy and paste the caption.
 * Render draws the caption with a selection highlight, horizontal scrolling and the caret.
 * caretPosition, selectionStart and selectionEnd are character indices into Caption shared by all
 * these paths; the selection may be stored reversed (start after end), so every reader orders the
 * pair first. WM_Update flips showCaret on the elapsed-time clock, and Render reads it together
 * with startPixel, which it keeps across calls to scroll text wider than the box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tao.Sdl;

namespace CyneRix.SDLWinMgr.aedGUI {
    /// <summary>
    /// Represents a simple single-line text box widget.
    /// </summary>
    public class aedTextBox : aedStaticText {

        /// <summary>
        /// Represents the caret position in characters, from the start
        /// of the line.
        /// </summary>
        protected short caretPosition;

        /// <summary>
        /// True from a left-button press until release or mouse leave; while true, mouse moves
        /// extend the selection end.
        /// </summary>
        protected bool isSelecting;
        /// <summary>
        /// selectionStart is the anchor where a drag began and selectionEnd follows the mouse, so a
        /// leftward drag leaves start greater than end; equal values mean no selection.
        /// setSelection keeps both within Caption.Length.
        /// </summary>
        protected uint selectionStart;
        protected uint selectionEnd;

        /// <summary>
        /// How many milliseconds have passed since the caret last blinked.
        /// </summary>
        protected uint timeSinceLastUpdate;

        /// <summary>
        /// How many milliseconds must have passed for the textbox to blink the caret.
        /// Used for internal rendering calculations.
        /// </summary>
        protected uint blinkInterval = 600;

        /// <summary>
        /// Horizontal scroll offset, in pixels, into the rendered text surface; Render moves it to
        /// keep the caret visible and it persists between frames.
        /// </summary>
        private int startPixel;

        /// <summary>
        /// Caret blink interval in milliseconds. Zero disables the caret blinking.
        /// </summary>
        public uint BlinkInterval {
            get { return blinkInterval; }
            set { blinkInterval = value; }
        }

        /// <summary>
        /// When non-empty, a typed character is inserted only if it appears in this string; empty
        /// allows every character.
        /// </summary>
        protected string characterMask = String.Empty;

        /// <summary>
        /// Mask string indicating allowed characters
        /// </summary>
        public string CharacterMask {
            get { return characterMask; }
            set { characterMask = value; }
        }

        /// <summary>
        /// WM_KeyDown compares the mask to these with string ==, which compares contents, so any
        /// mask with the same characters gets the minus-key sign toggle.
        /// </summary>
        public static readonly string IntegerOnly = "0123456789-";
        public static readonly string Numbers = "0123456789-.";
        /// <summary>
        /// An insertion that would make Caption longer than this is rejected whole, pastes
        /// included; a caption that is already longer is not trimmed.
        /// </summary>
        public int MaxLength = Int32.MaxValue;

        protected bool showCaret;

        /// <summary>
        /// Should the text be hidden behind asterisks?
        /// </summary>
        protected bool passwordMode;

        /// <summary>
        /// Unlike the static base, the box takes focus and input, starts empty and uses a round
        /// border.
        /// </summary>
        public aedTextBox()
            : base() {
            isStatic = false;
            canFocus = true;
            isEnabled = true;
            caption = String.Empty;
            border = aedBorderTypes.Round;
        }

        /// <summary>
        /// Enables or disables password mode. In this mode, characters entered
        /// are hidden from the user by being replaced by asterisks.
        /// </summary>
        public bool PasswordMode {
            get { return passwordMode; }
            set {
                // Only an actual change of mode sets RenderState.
                if (value != passwordMode) {
                    passwordMode = value;
                    RenderState = true;
                }
            }
        }
        /// <summary>
        /// Read-only mode. If true, mouse and keyboard input is ignored.
        /// </summary>
        public bool ReadOnly;

        #region Window Messages
        /// <summary>
        /// Adds msdelta to a counter; once it reaches blinkInterval the counter resets to 0 and the
        /// caret flips. With an interval of 600 and ticks of 250 ms, the counter reads 250, 500,
        /// 750 and flips on the third tick, dropping the extra 150. Interval 0 keeps the caret
        /// shown, losing focus hides it, and RenderState is set on every call.
        /// </summary>
        public override void WM_Update(uint msdelta) {
            if (HasFocus) {
                if (blinkInterval > 0) {
                    timeSinceLastUpdate += msdelta;
                    // blink speed
                    if (timeSinceLastUpdate >= blinkInterval) {
                        timeSinceLastUpdate = 0;
                        showCaret = !showCaret;
                    }
                } else {
                    showCaret = true;
                }
            } else {
                showCaret = false;
            }
            RenderState = true;
        }

        /// <summary>
        /// A press collapses the selection to the clicked character and starts a drag; setSelection
        /// clamps the index to the caption length.
        /// </summary>
        public override void WM_LButtonDown(short x, short y) {

            if (!isEnabled || ReadOnly) return;

            caretPosition = (short)calculateCaretPosition(x, y);
            setSelection(caretPosition, caretPosition);
            isSelecting = true;
            RenderState = true;
        }

        public override void WM_LButtonUp(short x, short y) {
            if (!isEnabled || ReadOnly) return;
            isSelecting = false;
            RenderState = true;
        }

        public override void WM_MouseMove(short x, short y, short dx, short dy) {
            if (!isEnabled || ReadOnly) return;
            if (isSelecting) {
                uint cp = (uint) calculateCaretPosition(x, y);
                // Only the end moves; the start stays at the anchor from the button press.
                setSelectionEnd(cp);
                RenderState = true;
            }
        }

        public override void WM_MouseLeave() {
            // Leaving the widget ends a drag, so the button-up message is not needed to stop
            // selecting.
            isSelecting = false;
            RenderState = true;
            base.WM_MouseLeave();
        }

        /// <summary>
        /// Returns the key code when the key was handled or passed on, 0 when input is disabled,
        /// read-only, filtered out by the mask or used for copy, and -1 when MaxLength blocks an
        /// insert. Characters 9, 13 and 27 (tab, carriage return, escape) go straight to the base
        /// class untouched.
        /// </summary>
        public override int WM_KeyDown(aedKeyEvent evt) {
            if (!isEnabled || ReadOnly) return 0;
            if (    evt.Unicode == 9 ||
                    evt.Unicode == 13 ||
                    evt.Unicode == 27) {
                return base.WM_KeyDown(evt);
            }
            
            // The snapshot is compared at the end so TextChanged fires only when the text really
            // changed; cases that return early skip both that check and RenderState.
            string oldCaption = Caption;
            uint selStart = selectionStart;
            uint selEnd = selectionEnd;
            // Edits work on an ordered copy of the selection; the stored pair may be reversed.
            if (selStart > selEnd) {
                selStart = selectionEnd;
                selEnd = selectionStart;
            }
            switch (evt.KeyCode) {

                // Arrows
                case Sdl.SDLK_LEFT:
                    // Left and Right keep the caret within 0..Caption.Length and leave the
                    // selection as it is.
                    if (caretPosition > 0) {
                        caretPosition--;
                        showCaret = true;
                    }
                    break;

                case Sdl.SDLK_RIGHT:
                    if (caretPosition < Caption.Length) {
                        caretPosition++;
                        showCaret = true;
                    }
                    break;

                case Sdl.SDLK_HOME:
                    caretPosition = 0;
                    break;

                case Sdl.SDLK_END:
                    caretPosition = Utils.GetShort(Caption.Length);
                    break;

                // Control characters
                case (char)Sdl.SDLK_BACKSPACE:
                    
                    // Remove selection
                    if (selStart != selEnd) {
                        removeSelectionFromCaption(selStart, selEnd);
                    } else {

                        // With no selection, removes the character before the caret: caret 3 in
                        // "abcd" becomes 2 and the caption "abd".
                        if (Caption.Length > 0 && caretPosition > 0) {
                            caretPosition--;
                            Caption = Caption.Remove(caretPosition, 1);
                        }
                    }
                    break;

                case (char)Sdl.SDLK_DELETE:

                    // Remove selection
                    if (selStart != selEnd) {
                        removeSelectionFromCaption(selStart, selEnd);
                    } else {

                        // Removes the character at the caret and leaves the caret in place: caret
                        // 1 in "abcd" gives "acd".
                        if (Caption.Length > 0 && caretPosition < Caption.Length) {
                            Caption = Caption.Remove(caretPosition, 1);
                        }
                    }
                    break;

                // Unhandled control characters, pass off to Aux
                case Sdl.SDLK_PAUSE:
                // These keys change nothing and return their code at once, skipping RenderState
                // and TextChanged.
                case Sdl.SDLK_UP:
                case Sdl.SDLK_DOWN:
                case Sdl.SDLK_PAGEUP:
                case Sdl.SDLK_PAGEDOWN:
                case Sdl.SDLK_F1:
                case Sdl.SDLK_F2:
                case Sdl.SDLK_F3:
                case Sdl.SDLK_F4:
                case Sdl.SDLK_F5:
                case Sdl.SDLK_F6:
                case Sdl.SDLK_F7:
                case Sdl.SDLK_F8:
                case Sdl.SDLK_F9:
                case Sdl.SDLK_F10:
                case Sdl.SDLK_F11:
                case Sdl.SDLK_F12:
                case Sdl.SDLK_NUMLOCK:
                case Sdl.SDLK_CAPSLOCK:
                case Sdl.SDLK_SCROLLOCK:
                case Sdl.SDLK_RSHIFT:
                case Sdl.SDLK_LSHIFT:
                case Sdl.SDLK_RCTRL:
                case Sdl.SDLK_LCTRL:
                case Sdl.SDLK_RALT:
                case Sdl.SDLK_LALT:
                case Sdl.SDLK_LSUPER:
                case Sdl.SDLK_RSUPER:
                case Sdl.SDLK_PRINT:
                case Sdl.SDLK_MENU:
                    return evt.KeyCode;

                default:

                    // Handle cut and copy
                    if (evt.KeyCode == (int)Sdl.SDLK_c && (Sdl.SDL_GetModState() & Sdl.KMOD_CTRL) > 0) {
                        // Ctrl+C copies the ordered selection unless in password mode; it returns
                        // 0 either way, so the 'c' is never typed.
                        if (selStart != selEnd && !passwordMode) {
                            aedApplication.ClipBoardText = Caption.Substring((int)selStart, (int)(
                                    selEnd - selStart));
                        }
                        return 0;
                    }

                    // See if character masked
                    if (!Utils.StringIsNullOrEmpty(characterMask)) {
                        // The mask tests the key's Unicode character; a character not in it is
                        // dropped.
                        if (characterMask.IndexOf((char)evt.Unicode) == -1) {
                            return 0;
                        }
                    }

                    // Handle special "mask" characters
                    if (characterMask == IntegerOnly || characterMask == Numbers) {
                        // Under a numeric mask, minus flips the sign of the whole caption instead
                        // of inserting at the caret: "12" becomes "-12" and "-12" becomes "12".
                        // Nothing happens while Utils.GetDouble reads the caption as 0. After
                        // removing the sign, the caret and stored selection are pulled back inside
                        // the shorter text.
                        if (evt.KeyCode == '-' || evt.KeyCode == Sdl.SDLK_KP_MINUS) {
                            if (Utils.GetDouble(Caption) == 0) {
                                return 0;
                            }
                            if (Caption.StartsWith("-")) {
                                Caption = Caption.Substring(1);
                                caretPosition = Utils.GetShort(Math.Min(caretPosition, Caption.Length));
                                setSelection(selectionStart, selectionEnd);
                            } else {
                                Caption = "-" + Caption;
                            }
                            break;
                        }
                    }

                    // Keys that type no character, such as Insert, add nothing
                    if (evt.Unicode == 0) {
                        // Keys that produce no character return their key code without editing.
                        return evt.KeyCode;
                    }

                    // See where we are
                    if (selStart != selEnd) {
                        // Typed text replaces a selection: the range is removed first, and the
                        // caret moves to its start.
                        removeSelectionFromCaption(selStart, selEnd);
                    }
                    
                    // Add new text
                    string addText = ((char)evt.Unicode).ToString();

                    // Handle paste
                    if (evt.KeyCode == (int)Sdl.SDLK_v && (Sdl.SDL_GetModState() & Sdl.KMOD_CTRL) > 0) {
                        // Ctrl+V swaps the typed character for the clipboard text, inserted at the
                        // caret the same way.
                        addText = aedApplication.ClipBoardText;
                    }
                    // String.Insert throws for an index outside 0..Length, so the caret is clamped
                    // first.
                    if (caretPosition < 0) {
                        caretPosition = 0;
                    } else if (caretPosition > Caption.Length) {
                        caretPosition = Utils.GetShort(Caption.Length);
                    }

                    // For example, with MaxLength 5, pasting "xy" into "abcd" gives 6 > 5 and
                    // nothing is inserted.
                    if (Caption.Length + addText.Length > MaxLength) {
                        return -1;
                    }

                    Caption = Caption.Insert(caretPosition, addText);
                    // The caret moves past the inserted text.
                    caretPosition += Utils.GetShort(addText.Length);
                    showCaret = true;
                break;
            }

            // Every case that leaves the switch with break reaches here.
            RenderState = true;
            if (Caption != oldCaption) {
                RaiseEvent(aedEvents.TextChanged, this, null);
            }
            return evt.KeyCode;
        }

        /// <summary>
        /// Expects an ordered range inside the caption. It removes the range, puts the caret at its
        /// start and clears the selection: "hello" with 1..3 becomes "hlo" with the caret at 1.
        /// </summary>
        private void removeSelectionFromCaption(uint selStart, uint selEnd) {
            Caption = Caption.Remove(Utils.GetInt(selStart), Utils.GetInt(selEnd - selStart));
            caretPosition = Utils.GetShort(selStart);
            setSelection(0, 0);
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Renders a single-line text box.
        /// </summary>
        public override void Render() {

            // The display text is split at the caret only to measure it, and leftWidth becomes the
            // caret's pixel offset in the text. The whole text is rendered once to a temporary
            // surface, the selection is drawn onto it, and then a window of it is blitted into the
            // widget.
            short leftWidth, rightWidth, leftHeight, rightHeight;
            leftHeight = leftWidth = rightWidth = rightHeight = 0;
            Sdl.SDL_Rect src = new Sdl.SDL_Rect(0, 0, 0, 0);
            Sdl.SDL_Rect offset = Utils.GetRectFromSurface(sdlSurfaceObject);
            if (!Utils.StringIsNullOrEmpty(Caption)) {
                string renderText;
                if (passwordMode) {
                    // Asterisks keep the caption's length, so caret and selection indices map to
                    // the same positions.
                    renderText = new string('*', Caption.Length);
                } else {
                    renderText = Caption;
                }

                string left = renderText;
                string right = String.Empty;
                // A caret at or past the end leaves the whole text on the left and nothing on the
                // right.
                if (caretPosition <= 0) {
                    left = String.Empty;
                    right = renderText;
                } else if (caretPosition < renderText.Length) {
                    left = renderText.Substring(0, caretPosition);
                    right = renderText.Substring(caretPosition);
                }

                // Record sizes for text
                font.GetTextSize(left, ref leftWidth, ref leftHeight);
                font.GetTextSize(right, ref rightWidth, ref rightHeight);
                aedColor txColor = (isEnabled ? textColor : theme.DisabledTextColor).Clone();
                // The alpha is set on the Clone() result, not on textColor or the theme colour.
                txColor.Alpha = AlphaValue;
                IntPtr text = font.RenderText(aedRenderType.Blended, renderText, txColor);
                // If rendering fails, the error is logged and Render returns before drawing the
                // caret this frame.
                if (text == IntPtr.Zero) {
                    aedApplication.Log.LogMessage(aedLogMessageType.Error, "aedTextBox can't render font! -- " + SdlTtf.TTF_GetError());
                    return;
                }
                Sdl.SDL_Rect txRect = Utils.GetRectFromSurface(text);
                // The highlight spans from the width of the text before the selection to that plus
                // the selected width, minus 1. With w1 = 20 and selW = 30 it covers x 20..49,
                // clamped to the surface width. It is drawn onto the text surface while that
                // surface is locked.
                if (selectionStart != selectionEnd) {
                    short w1 = 0;
                    short selW = 0;
                    short height = 0;
                    uint selStart = selectionStart;
                    uint selEnd = selectionEnd;
                    if (selStart > selEnd) {
                        selStart = selectionEnd;
                        selEnd = selectionStart;
                    }
                    string selL = renderText.Substring(0, (int)selStart);
                    string selM = renderText.Substring((int)selStart, Utils.GetInt(selEnd - selStart));
                    font.GetTextSize(selL, ref w1, ref height);
                    font.GetTextSize(selM, ref selW, ref height);
                    DrawLibs.SurfaceLock(text);
                    short selRight = Utils.GetShort(w1 + selW - 1);
                    if (selRight >= txRect.w) {
                        selRight = Utils.GetShort(txRect.w - 1);
                    }
                    DrawLibs.DrawRect(text, w1, 0, selRight, height - 1,
                                        theme.SelectedTextColor);
                    DrawLibs.SurfaceUnlock(text);
                }
                // Insets the inner area 4 px on each side and 3 px from the top; the text and
                // caret are placed within it.
                offset.x += 4;
                offset.y += 3;
                offset.w -= 8;
                offset.h -= 9;
                // If the caret lies left of the visible window, scroll so it sits a quarter of the
                // width in from the left, not below 0 (leftWidth 30, width 100 gives 5). If it
                // lies right of the window, scroll so it sits a quarter from the right edge,
                // without passing the text's end. With leftWidth 150 and width 100 that is 75; for
                // text 160 wide it is limited to 60.
                if (leftWidth < startPixel) {
                    startPixel = leftWidth - offset.w / 4;
                    if (startPixel < 0) {
                        startPixel = 0;
                    }
                } else if (leftWidth > startPixel + offset.w) {
                    startPixel = leftWidth - offset.w + offset.w / 4;
                    if (startPixel + offset.w > txRect.w) {
                        startPixel = txRect.w-offset.w;
                    }
                }
                // Right or centre alignment applies only when the whole text fits; wider text
                // scrolls from the left.
                if (leftWidth + rightWidth < offset.w) {
                    if (textAlign == aedJustifications.Right) {
                        offset.x += Utils.GetShort(offset.w - (leftWidth + rightWidth));
                    } else if (textAlign == aedJustifications.Center) {
                        offset.x += Utils.GetShort((offset.w - (leftWidth + rightWidth)) / 2);
                    }
                }
                // Copies an inner-width window of the text surface starting at startPixel.
                src.x = Utils.GetShort(startPixel);
                src.y = 0;
                src.h = txRect.h;
                src.w = offset.w;
                // Draw text to screen
                Sdl.SDL_SetAlpha(text, Sdl.SDL_RLEACCEL, AlphaValue);
                Sdl.SDL_BlitSurface(text, ref src, sdlSurface, ref offset);
                // The text surface is freed every frame and rendered again on the next call.
                Sdl.SDL_FreeSurface(text);
            }

            // Finally, draw the caret
            if (HasFocus && showCaret && isEnabled && !ReadOnly) {
                // The caret's x is the inner left plus the caret offset minus the scroll. With an
                // empty caption, offset is not inset, so the line spans the whole surface height.
                int caretPixel = offset.x + leftWidth - startPixel;
                if (caretPixel <= 0) {
                    caretPixel = 3;
                }
                DrawLibs.SurfaceLock(sdlSurface);
                DrawLibs.DrawLine(sdlSurface, caretPixel, offset.y + 1,
                        caretPixel, offset.y + offset.h - 1, textColor);
                DrawLibs.SurfaceUnlock(sdlSurface);
            }
        }
        #endregion

        #region Text Selection
        public void SelectAllText() {
            // Selects the whole caption; the caret is not moved.
            setSelection(0, Utils.GetShort(Caption.Length));
        }

        private void setSelection(short start, short end) {
            setSelection(Utils.GetUInt(start), Utils.GetUInt(end));
        }

        /// <summary>
        /// Clamps each end to the caption length without ordering them; being unsigned, neither can
        /// be negative.
        /// </summary>
        private void setSelection(uint start, uint end) {

            uint mx = (uint) Caption.Length;
            if (start > mx) start = mx;
            if (end > mx) end = mx;
            selectionStart = start;
            selectionEnd = end;
        }

        private void setSelectionEnd(uint end) {
            setSelection(selectionStart, end);
        }
        #endregion

        /// <summary>
        /// Returns the character position of the caret inside the text, given absolute (x,y) coordinates.
        /// This position is relative to the start of the text.
        /// </summary>
        private int calculateCaretPosition(short x, short y) {
            // Calculate the right logical pixel position.
            if (Utils.StringIsNullOrEmpty(Caption)) {
                return 0;
            }
            // Applies the same inset and alignment as Render, so a click maps onto the characters
            // as they are drawn.
            aedRect rect = this.GetScreenPosition().Clone();
            rect.X += 4;
            rect.Y += 3;
            rect.Width -= 8;
            rect.Height -= 6;

            short clientWidth = 0;
            short clientHeight = 0;
            font.GetTextSize(Caption, ref clientWidth, ref clientHeight);

            if (clientWidth < rect.Width) {
                if (textAlign == aedJustifications.Right) {
                    rect.X += Utils.GetShort(rect.Width - clientWidth);
                } else if (textAlign == aedJustifications.Center) {
                    rect.X += Utils.GetShort((rect.Width - clientWidth) / 2);
                }
            }

            // Next, count the number of characters between the current
            // character relative to the rectangle start and the
            // character count relative to the rectangle end.
            return getPositionAtPixel(x - rect.X, y - rect.Y);
        }
    }
}
