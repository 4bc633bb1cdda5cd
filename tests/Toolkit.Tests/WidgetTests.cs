/*
 * Builds each widget from an XML layout through Load, then drives it with mouse and key events via
 * the Gui helpers and checks its properties, raised events and drawn pixels. Coordinates are
 * screen positions worked out from each layout's x, y, w and h, sometimes plus a row height
 * derived from the root font. DarkPixels turns a screen area into a list of dark or light flags,
 * so text can be detected or two renderings compared.
 */
using System.Collections.Generic;
using Tao.Sdl;
using Xunit;
using CyneRix.SDLWinMgr.aedGUI;

/// <summary>T3: one test a widget, each made by aedXmlFile and driven through aedApplication.PollEvent.</summary>
public class WidgetTests : Gui
{
	[Fact]
	public void ButtonDrawsItsStateGradientAndArrowAndRaisesClicks()
	{
		Load("<button id='b' caption='Go' x='10' y='10' w='80' h='30' /><scrollbar id='s' x='200' y='10' w='18' h='100' orientation='vertical' />");
		aedButton button = Widget<aedButton>("b");
		int clicks = 0;
		button.MouseLeftButtonDown += delegate { clicks++; };

		// The normal colour is sampled with the pointer away from the button, so the pressed
		// colour can be compared with it.
		MoveTo(300, 300);
		aedColor normal = Pixel(15, 13);
		MoveTo(15, 13);
		Button(Sdl.SDL_MOUSEBUTTONDOWN, 15, 13);
		Pump();
		Assert.Equal(1, clicks);
		// Pressing the button must lower its red channel by more than 40 against the unpressed
		// sample.
		Assert.True(Pixel(15, 13).RedValue < normal.RedValue - 40);

		// The scrollbar builds its own arrow button as s_btnUp. (209,19) is the horizontal middle
		// of the 18-pixel-wide bar, near its top, where the arrow is drawn black.
		Assert.Equal(aedButtonTypes.ButtonArrowUp, Widget<aedButton>("s_btnUp").ButtonType);
		AssertColor(aedColor.Black, Pixel(209, 19));
	}

	[Fact]
	public void CheckBoxToggles()
	{
		Load("<checkbox id='c' caption='Check' x='10' y='10' w='100' h='20' />");
		aedCheckBox box = Widget<aedCheckBox>("c");
		int changes = 0;
		box.StateChanged += delegate { changes++; };

		// (30,20) lies inside the 10..110 by 10..30 box; two clicks toggle it twice and raise
		// StateChanged twice.
		Click(30, 20);
		Assert.True(box.Checked);
		Assert.True(box.ActiveBorder);
		Click(30, 20);
		Assert.False(box.Checked);
		Assert.Equal(2, changes);
	}

	[Fact]
	public void RadioButtonGroupKeepsOneSelected()
	{
		Load("<radiobuttongroup id='g' x='10' y='10' w='100' h='70'><radiobutton caption='A' id='a' /><radiobutton caption='B' id='b' /></radiobuttongroup>");

		// Nine pixels below the top of radio button b falls on its row.
		Click(20, Widget<aedRadioButton>("b").GetScreenPosition().Y + 9);

		aedRadioButtonGroup group = Widget<aedRadioButtonGroup>("g");
		Assert.Equal(1, group.SelectedButton);
		Assert.False(Widget<aedRadioButton>("a").Checked);
		Assert.True(Widget<aedRadioButton>("b").Checked);

		// Removing the unselected A shifts the selection index from 1 to 0. Removing B leaves -1
		// for no selection, and the first button added to an empty group becomes selected.
		group.RemoveButton(0);
		Assert.Equal(0, group.SelectedButton);
		group.RemoveButton(0);
		Assert.Equal(-1, group.SelectedButton);
		group.AddButton("C", "c");
		Assert.Equal(0, group.SelectedButton);
		Assert.True(Widget<aedRadioButton>("c").Checked);
	}

	[Fact]
	public void TextBoxTypesEditsMasksLimitsAndCopiesAndPastes()
	{
		Load("<textbox id='t' caption='abc' x='10' y='10' w='200' h='24' maxlength='6' /><textbox id='p' x='10' y='50' w='200' h='24' passwordmode='true' />");
		aedTextBox text = Widget<aedTextBox>("t");
		int changes = 0;
		text.TextChanged += delegate { changes++; };
		// The click at x 205, near the right end of the 10..210 box, gives the box focus.
		Click(205, 20);
		Key(Sdl.SDLK_END, '\0');
		// With the caret at the end, "de" gives abcde (two changes). Left then Backspace removes d
		// (abce), Delete removes e (abc), making four changes, and Insert changes no text.
		Type("de");
		Key(Sdl.SDLK_LEFT, '\0');
		Key(Sdl.SDLK_BACKSPACE, '\b');
		Key(Sdl.SDLK_DELETE, (char)127);
		Key(Sdl.SDLK_INSERT, '\0');
		Assert.Equal("abc", text.Caption);
		Assert.Equal(4, changes);

		text.SelectAllText();
		Sdl.SDL_SetModState(Sdl.KMOD_LCTRL);
		// Ctrl+C copies the selected abc; typing x replaces the selection, and Ctrl+V pastes abc
		// after it.
		Key(Sdl.SDLK_c, 'c');
		Sdl.SDL_SetModState(0);
		Type("x");
		Assert.Equal("x", text.Caption);
		Sdl.SDL_SetModState(Sdl.KMOD_LCTRL);
		Key(Sdl.SDLK_v, 'v');
		Sdl.SDL_SetModState(0);
		Assert.Equal("xabc", text.Caption);
		// maxlength 6 cuts 12345 off after "12", so xabc12 is six characters.
		Type("12345");
		Assert.Equal("xabc12", text.Caption);

		text.CharacterMask = aedTextBox.IntegerOnly;
		text.Caption = string.Empty;
		// IntegerOnly drops the letter, so "4a2" becomes 42. A minus typed after the digits is not
		// inserted, so the Backspace removes the 2. The keypad minus then gives -4.
		Type("4a2");
		Assert.Equal("42", text.Caption);
		Type("-");
		Key(Sdl.SDLK_END, '\0');
		Type("-");
		Key(Sdl.SDLK_BACKSPACE, '\b');
		Assert.Equal("4", text.Caption);
		Key(Sdl.SDLK_KP_MINUS, '-');
		Assert.Equal("-4", text.Caption);

		aedTextBox password = Widget<aedTextBox>("p");
		password.Caption = "secret";
		Click(20, 60);
		password.SelectAllText();
		Sdl.SDL_SetModState(Sdl.KMOD_LCTRL);
		Key(Sdl.SDLK_c, 'c');
		Sdl.SDL_SetModState(0);
		// In password mode, copying does not put the real text on the clipboard.
		Assert.NotEqual("secret", aedApplication.ClipBoardText);
		// The masked rendering is stored so it can be compared with the plain-text rendering after
		// the mode is switched off.
		List<bool> hidden = DarkPixels(14, 53, 60, 18);
		password.PasswordMode = false;
		Pump();
		Assert.Contains(hidden, p => p);
		Assert.NotEqual(hidden, DarkPixels(14, 53, 60, 18));
	}

	[Fact]
	public void SpinnerStepsWithinItsRange()
	{
		Load("<spinner id='s' x='10' y='10' w='100' h='24' min='0' max='6' value='5' />");
		aedSpinner spinner = Widget<aedSpinner>("s");
		int changes = 0;
		spinner.ValueChanged += delegate { changes++; };

		// x 100 is on the right of the 10..110 box. y 14 hits the upper part of the 10..34 height,
		// and y 30 the lower. From 5, the first click reaches the maximum 6 and the second stays
		// at 6, yet three ValueChanged events are counted over the three clicks.
		Click(100, 14);
		Click(100, 14);
		Assert.Equal(6, spinner.Value);
		Click(100, 30);
		Assert.Equal(5, spinner.Value);
		Assert.Equal("5", ((aedTextBox)spinner.Children[0]).Caption);
		Assert.Equal(3, changes);

		// Deleting the last digit empties the text box, and the value falls to 0 with a fourth
		// change.
		Click(50, 20);
		Key(Sdl.SDLK_END, '\0');
		Key(Sdl.SDLK_BACKSPACE, '\b');
		Assert.Equal(0, spinner.Value);
		Assert.Equal(4, changes);
	}

	[Fact]
	public void SliderJumpsByItsBigChangeAndRaisesValueChanged()
	{
		Load("<slider id='s' x='10' y='10' w='200' h='20' min='0' max='10' value='3' />");
		aedSlider slider = Widget<aedSlider>("s");
		int changes = 0;
		slider.ValueChanged += delegate { changes++; };

		// Clicking right of the knob moves 3 to 5 and left of it moves back to 3, so each click
		// steps by 2.
		Click(190, 20);
		Assert.Equal(5u, slider.Value);
		Click(15, 20);
		Assert.Equal(3u, slider.Value);
		Assert.Equal(2, changes);
	}

	[Fact]
	public void ScrollBarArrowsStepByOne()
	{
		Load("<scrollbar id='s' x='10' y='10' w='18' h='120' orientation='vertical' min='0' max='10' value='2' />");

		// On the bar spanning y 10..130, y 125 hits the lower arrow and y 15 the upper. Value 2
		// goes to 3, then down twice to 1.
		Click(19, 125);
		Assert.Equal(3u, Widget<aedScrollBar>("s").Value);
		Click(19, 15);
		Click(19, 15);
		Assert.Equal(1u, Widget<aedScrollBar>("s").Value);
	}

	[Fact]
	public void ComboBoxDropsItsItemsAndTakesThePick()
	{
		Load("<combobox id='c' caption='Pick' x='10' y='10' w='150' h='24'><comboboxitem caption='Red' value='1' /><comboboxitem caption='Green' value='2' /></combobox>");
		aedComboBox combo = Widget<aedComboBox>("c");
		object picked = null;
		combo.ValueChanged += delegate(object o, aedEventArgs e) { picked = e.Data; };

		Click(50, 20);
		aedMenu menu = (aedMenu)combo.Children[0];
		Assert.True(menu.IsVisible);
		// Each menu row is font height plus 3, and rows start 3 pixels below the menu's top. With
		// a font height of 15 the row is 18, and the second row's middle is top + 3 + 18 + 9.
		int row = aedApplication.RootWidget.Font.Height + 3;
		MoveTo(50, menu.GetScreenPosition().Y + 3 + row + row / 2);
		Click(50, menu.GetScreenPosition().Y + 3 + row + row / 2);

		Assert.Equal("Green", combo.Caption);
		Assert.Equal("2", picked);
		// e.Data carries the item's value attribute as a string, and the dropped menu is removed
		// from the combo once the pick is made.
		Assert.Empty(combo.Children);
	}

	[Fact]
	public void ListBoxDrawsItsLines()
	{
		// The XML comment between the items does not become an item: two items are loaded, and
		// deleting one leaves Size 1.
		Load("<listbox id='l' x='10' y='10' w='200' h='80'><listboxcolumn type='string'><listboxstringitem caption='Line one' /><!-- two --><listboxstringitem caption='Line two' /></listboxcolumn></listbox>");
		aedListBox list = Widget<aedListBox>("l");
		list.Delete(0);
		Pump();

		Assert.Equal(1, list.Size);
		Assert.Contains(DarkPixels(16, 13, 60, 14), p => p);
	}

	[Fact]
	public void ProgressBarFillsItsPercentSolidOrInBlocks()
	{
		Load("<progressbar id='p' x='10' y='10' w='208' h='22' value='50' />");
		// x 200 lies in the unfilled half of the 208-pixel bar at 50%, while x 60 lies in the
		// filled half.
		aedColor background = Pixel(200, 21);
		Assert.NotEqual(background.ToString(), Pixel(60, 21).ToString());

		aedApplication.RootWidget.Theme.ProgressBarSolid = false;
		Widget<aedProgressBar>("p").PercentValue = 100;
		Pump();
		// At 100% in block mode x 200 is filled, yet x 20 still shows the unfilled colour.
		Assert.NotEqual(background.ToString(), Pixel(200, 21).ToString());
		Assert.Equal(background.ToString(), Pixel(20, 21).ToString());
	}

	[Fact]
	public void MenuBarOpensMenusAndSubmenusAndRaisesItemEvents()
	{
		Load("<menubar id='m' x='0' y='0' w='400' h='22'><menu caption='File' id='f'><menuitem caption='Open' id='open' /><menu caption='More' id='more'><menuitem caption='Deep' id='deep' /></menu></menu></menubar>");
		aedMenuBar bar = Widget<aedMenuBar>("m");
		string clicked = null;
		bar.FindMenuItem("deep").MouseLeftButtonDown += delegate(object o, aedEventArgs e) { clicked = ((aedMenuItem)o).ID; };

		// Hovering the File title opens its menu, and hovering the second row, More, opens the
		// submenu without a click.
		MoveTo(15, 10);
		aedMenu menu = (aedMenu)bar.Children[0];
		int row = aedApplication.RootWidget.Font.Height + 3;
		MoveTo(20, menu.GetScreenPosition().Y + 3 + row + row / 2);
		aedMenu submenu = (aedMenu)menu.Children[0];
		Assert.True(submenu.IsVisible);
		// The first submenu row is clicked at its middle, 3 plus half a row below the submenu's
		// top.
		Click(submenu.GetScreenPosition().X + 10, submenu.GetScreenPosition().Y + 3 + row / 2);

		Assert.Equal("deep", clicked);

		aedMenu edit = new aedMenu();
		bar.AttachMenu("Edit", edit);
		MoveTo(48, 10);
		Assert.True(edit.IsVisible);
		// The menu at index 0, File, is detached; the Edit menu stays attached and closes once the
		// pointer leaves it.
		bar.DetachMenu(0);
		MoveTo(300, 300);
		Assert.False(edit.IsVisible);
	}

	[Fact]
	public void TabContainerShowsTheClickedTab()
	{
		Load("<tabcontainer id='c' x='10' y='10' w='300' h='150'><tab caption='One' id='one' /><tab caption='Two' id='two' /></tabcontainer>");

		// Clicking 10 pixels past the end of the first handle selects the second tab. Tab content
		// starts 18 pixels below the container's top, at 10 + 18.
		Click(10 + Widget<aedTab>("one").TabHandleWidth + 10, 18);

		Assert.False(Widget<aedTab>("one").IsVisible);
		Assert.True(Widget<aedTab>("two").IsVisible);
		Assert.Equal(10 + 18, Widget<aedTab>("two").GetScreenPosition().Y);

		int handles = Widget<aedTab>("one").TabHandleWidth + Widget<aedTab>("two").TabHandleWidth;
		// The container is only 10 pixels wider than both handles together. Along row 17, the last
		// 20 handle columns must match the column just before them.
		Load("<tabcontainer id='narrow' x='10' y='200' w='" + (handles + 10) + "' h='100'><tab caption='One' /><tab caption='Two' /></tabcontainer>");
		for (int x = 10 + handles - 20; x < 10 + handles; x++)
		{
			AssertColor(Pixel(10 + handles - 21, 200 + 17), Pixel(x, 200 + 17));
		}
	}

	[Fact]
	public void StaticTextAlignsAndWrapsItsCaption()
	{
		Load("<statictext id='r' caption='Right' x='10' y='10' w='200' h='20' align='right' /><statictext id='w' caption='one two three four five six seven' x='10' y='40' w='80' h='100' wordwrap='true' />");

		Assert.Contains(DarkPixels(10, 40, 80, 16), p => p);
		// Right-aligned text leaves dark pixels in the box's right end (170..210) and none in its
		// left half. A wrapped height above two font heights means at least three lines.
		Assert.Contains(DarkPixels(170, 10, 40, 20), p => p);
		Assert.DoesNotContain(DarkPixels(10, 10, 100, 20), p => p);
		Assert.True(Widget<aedStaticText>("w").GetRenderedHeight() > 2 * aedApplication.RootWidget.Font.Height);
	}

	[Fact]
	public void LinkLabelUnderlinesWhileTheMouseIsOver()
	{
		Load("<linklabel id='l' caption='Link' x='10' y='10' w='100' h='20' url='' /><window id='w' x='200' y='10' w='150' h='80'><linklabel id='inner' caption='Inner' x='10' y='30' w='100' h='20' url='' /></window>");

		MoveTo(20, 15);
		Assert.True(Widget<aedLinkLabel>("l").TextUnderline);
		MoveTo(300, 300);
		Assert.False(Widget<aedLinkLabel>("l").TextUnderline);

		// The pointer first enters the window at (320,80), then moves onto the inner label's row.
		MoveTo(320, 80);
		MoveTo(220, Widget<aedLinkLabel>("inner").GetScreenPosition().Y + 5);
		Assert.True(Widget<aedLinkLabel>("inner").TextUnderline);
		MoveTo(500, 300);
		Assert.False(Widget<aedLinkLabel>("inner").TextUnderline);
	}

	[Fact]
	public void StaticImageDrawsItsImage()
	{
		aedApplication.SetBackgroundColor(aedColor.Black);
		Load("<staticimage id='i' value='images|image.png' x='10' y='10' w='64' h='64' />");

		AssertColor(aedColor.White, Pixel(40, 40));
		AssertColor(aedColor.Black, Pixel(80, 40));
		// With the image set to null, the same spot shows the black background.
		Widget<aedStaticImage>("i").Image = null;
		Pump();
		AssertColor(aedColor.Black, Pixel(40, 40));
	}

	[Fact]
	public void AnimatedImageShowsItsFramesAndAnimatesItself()
	{
		aedApplication.SetBackgroundColor(aedColor.Black);
		Load("<animatedimage id='a' value='images|frames.png' x='10' y='10' w='32' h='32' frames='4' columns='4' /><animatedimage id='n' value='images|frames.png' x='50' y='10' w='32' h='32' frames='4' />");
		aedAnimatedImage image = Widget<aedAnimatedImage>("a");

		AssertColor(new aedColor(126, 126, 126, 255), Pixel(20, 20));
		// From frame 0, PreviousFrame wraps around to 3 and NextFrame wraps back to 0. The second
		// image, without columns, still splits into four frames.
		Assert.Equal(3, image.PreviousFrame());
		Assert.Equal(0, image.NextFrame());
		Assert.Equal(4, Widget<aedAnimatedImage>("n").ImageBank.Size);

		image.AutoAnimate = true;
		System.Threading.Thread.Sleep(600);
		Assert.NotEqual(0, image.CurrentFrame);
	}

	[Fact]
	public void FilmStripSelectsTheClickedThumbnail()
	{
		Load("<filmstrip id='f' file='images|frames.png' frames='4' columns='4' framew='32' frameh='32' x='10' y='10' w='300' h='80' /><filmstrip id='d' directory='images' x='10' y='100' w='300' h='80' />");
		aedFilmStrip strip = Widget<aedFilmStrip>("f");
		// Each thumbnail takes its width plus 3 pixels. With a 32-pixel thumbnail that is 35, so
		// the click at x 85 lands on index 2.
		int thumb = strip.SelectedImage.SurfaceObject.w + 3;

		Click(10 + 2 * thumb + 5, 30);

		Assert.Equal(2, strip.SelectedIndex);
		Assert.EndsWith("image.png", Widget<aedFilmStrip>("d").SelectedFile.Replace("frames.png", "image.png"));

		// With only two frames, selecting index 2 is ignored and the selection stays at 1. Zero
		// frames leave no selected image.
		strip.LoadTiledImage("images|frames.png", 2, 0, 32, 32);
		strip.SetSelectedImage(1);
		strip.SetSelectedImage(2);
		Assert.Equal(1, strip.SelectedIndex);
		strip.LoadTiledImage("images|frames.png", 0, 4, 32, 32);
		Assert.Null(strip.SelectedImage);
		aedFilmStrip directory = Widget<aedFilmStrip>("d");
		directory.LoadDirectory("images");
		directory.SetSelectedImage(2); // images holds two pictures
		Assert.Equal(0, directory.SelectedIndex);
	}

	[Fact]
	public void WindowMovesByItsTitleBarAndClosesWithItsButton()
	{
		Load("<window id='w' caption='Win' x='50' y='50' w='200' h='120' />");
		aedWindow window = Widget<aedWindow>("w");
		bool closed = false;
		window.WindowClosed += delegate { closed = true; };

		MoveTo(100, 60);
		// Dragging the title bar from (100,60) to (140,90) moves the window by +40 and +30, from
		// (50,50) to (90,80).
		Button(Sdl.SDL_MOUSEBUTTONDOWN, 100, 60);
		Pump();
		MoveTo(140, 90);
		Button(Sdl.SDL_MOUSEBUTTONUP, 140, 90);
		Pump();
		Assert.Equal(90, window.GetScreenPosition().X);
		Assert.Equal(80, window.GetScreenPosition().Y);

		// The close button sits 8 pixels in from the moved window's right edge, at x 282, and 10
		// pixels below its top.
		Click(90 + 200 - 8, 80 + 10);
		Assert.True(closed);
		Assert.False(window.IsVisible);
	}

	[Fact]
	public void DialogBoxOffersItsStyleButtonsAndReturnsTheAnswer()
	{
		// The number of buttons each dialog style is expected to create.
		Dictionary<DialogBoxStyle, int> buttons = new Dictionary<DialogBoxStyle, int> { { DialogBoxStyle.OkOnly, 1 }, { DialogBoxStyle.OkCancel, 2 }, { DialogBoxStyle.YesNo, 2 }, { DialogBoxStyle.YesNoCancel, 3 } };
		foreach (KeyValuePair<DialogBoxStyle, int> style in buttons)
		{
			aedDialogBox box = new aedDialogBox();
			box.DialogStyle = style.Key;
			box.ShowDialog();
			Assert.Equal(style.Value, box.Children.FindAll(w => w is aedButton).Count);
			box.Dispose();
		}

		aedDialogBox dialog = new aedDialogBox();
		dialog.Caption = "Name";
		dialog.TextPrompt = true;
		dialog.TextValue = "old";
		object result = null;
		string answer = null;
		// TextValue is read inside the handler, so it holds the text at the moment the answer is
		// raised.
		dialog.StateChanged += delegate(object o, aedEventArgs e) { result = e.Data; answer = dialog.TextValue; };
		dialog.ShowDialog();
		Pump();
		Type("Ann");
		// The typed Ann replaces the preset old, and Return answers Ok, hides the dialog and
		// clears the focus.
		Key(Sdl.SDLK_RETURN, '\r');

		Assert.Equal(DialogBoxResult.Ok, result);
		Assert.Equal("Ann", answer);
		Assert.False(dialog.IsVisible);
		Assert.Null(aedApplication.FocusWidget);
	}

	[Fact]
	public void TooltipShowsOverTheWidgetUnderTheMouse()
	{
		Load("<button id='b' caption='Go' x='10' y='10' w='80' h='24' tooltip='Starts it' />");

		MoveTo(20, 20);
		Assert.True(aedApplication.ToolTipWindow.IsVisible);
		Assert.Equal("Starts it", aedApplication.ToolTipWindow.FindWidget("toolTipCaptionLabel").Caption);
		MoveTo(300, 300);
		Assert.False(aedApplication.ToolTipWindow.IsVisible);
	}

	/// <summary>For each pixel of the area: is it darker than mid-grey (text)?</summary>
	private static List<bool> DarkPixels(int x, int y, int w, int h)
	{
		List<bool> dark = new List<bool>();
		for (int j = y; j < y + h; j++)
		{
			for (int i = x; i < x + w; i++)
			{
				aedColor c = Pixel(i, j);
				// Summing the three channels below 300 counts a pixel as dark. Rows are walked top
				// to bottom and left to right, so two lists of the same area line up pixel by
				// pixel.
				dark.Add(c.RedValue + c.GreenValue + c.BlueValue < 300);
			}
		}
		return dark;
	}
}
