/*
 * Loads widgets from XML strings into the root through the Gui base and drives them with simulated
 * mouse, keyboard and resize events. It then checks focus, text, modality, drawn pixels and the
 * widget kinds aedXmlFile builds.
 */
using System.IO;
using Tao.Sdl;
using Xunit;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

/// <summary>T1 aedApplication and T2 aedXmlFile.</summary>
public class ApplicationTests : Gui
{
	[Fact]
	public void T1_PollEventHandsMouseKeysFocusAndResizeToWidgetsAndKeepsADialogModal()
	{
		Load("<button id='b' caption='Go' x='10' y='10' w='80' h='24' /><textbox id='t' x='10' y='50' w='100' h='24' />" +
			"<window id='w' x='300' y='10' w='200' h='150'><textbox id='first' x='10' y='30' w='100' h='24' tabindex='0' /><textbox id='second' x='10' y='60' w='100' h='24' tabindex='1' /></window>");
		int clicks = 0;
		Widget<aedButton>("b").MouseLeftButtonDown += delegate { clicks++; };

		// (20, 20) lies inside button b, at 10,10 with size 80 × 24, so one click raises its
		// handler once and gives it focus.
		Click(20, 20);
		Assert.Equal(1, clicks);
		Assert.Same(Widget<aedButton>("b"), aedApplication.FocusWidget);
		// (20, 60) falls in textbox t, which then receives the typed text.
		Click(20, 60);
		Type("hi");
		Assert.Equal("hi", Widget<aedTextBox>("t").Caption);
		Click(Widget<aedTextBox>("first").GetScreenPosition().X + 5, Widget<aedTextBox>("first").GetScreenPosition().Y + 5);
		// Tab follows tabindex inside the window, moving from first (0) to second (1).
		Key(Sdl.SDLK_TAB, '\t');
		Assert.Same(Widget<aedTextBox>("second"), aedApplication.FocusWidget);
		Widget<aedWindow>("w").Hide();
		// With the window hidden, Tab no longer moves focus to its textbox.
		Key(Sdl.SDLK_TAB, '\t');
		Assert.NotSame(Widget<aedTextBox>("first"), aedApplication.FocusWidget);

		aedDialogBox dialog = new aedDialogBox();
		dialog.Message = "Modal";
		dialog.ShowDialog();
		Pump();
		// The modal dialog takes the click, so the button's count stays 1.
		Click(20, 20);
		Assert.Equal(1, clicks);

		aedRect resolution = null;
		Widget<aedTextBox>("first").ScreenResolutionChanged += delegate(object o, aedEventArgs e) { resolution = (aedRect)e.Data; };
		Sdl.SDL_Event evt = new Sdl.SDL_Event();
		evt.resize.type = (byte)Sdl.SDL_VIDEORESIZE;
		evt.resize.w = 500;
		evt.resize.h = 400;
		// A 500 × 400 resize leaves the root 499 wide and passes the new size to
		// ScreenResolutionChanged handlers as an aedRect in e.Data.
		Sdl.SDL_PushEvent(out evt);
		Pump();
		Assert.Equal(499, aedApplication.RootWidget.Position.Width);
		Assert.Equal(499, resolution.Width);
	}

	[Fact]
	public void T1_RenderAllDrawsTheBackgroundColorAndImageAndTheCustomCursor()
	{
		aedApplication.SetBackgroundColor(new aedColor(200, 0, 0, 255));
		Pump();
		AssertColor(new aedColor(200, 0, 0, 255), Pixel(600, 400));

		Assert.True(aedApplication.SetBackgroundImage("images|frames.png", false));
		Pump();
		// The image replaces the plain color at this pixel, and a missing file returns false.
		AssertColor(new aedColor(126, 126, 126, 255), Pixel(600, 400));
		Assert.False(aedApplication.SetBackgroundImage("missing.png", true));

		// aedCursor blits its image with the top-left corner at the mouse position, so (310, 310)
		// lies on the image and (290, 290) shows the background.
		aedApplication.CustomCursor = new aedCursor("images|image.png");
		MoveTo(300, 300);
		AssertColor(aedColor.White, Pixel(310, 310));
		AssertColor(new aedColor(126, 126, 126, 255), Pixel(290, 290));
	}

	[Fact]
	public void T2_XmlFileMakesEveryElementKind()
	{
		new aedXmlFile().LoadFromFile(Utils.GetAbsoluteFilePath("layout.xml"), aedApplication.RootWidget);
		// An unknown element is skipped without stopping the load. The button after it is still
		// created, and no widget gets the id none.
		Load("<nosuchwidget id='none' /><button id='after' />");

		Assert.IsType<aedMenuBar>(Widget<aedWidget>("menubar"));
		Assert.NotNull(Widget<aedMenuBar>("menubar").FindMenuItem("recent1"));
		Assert.IsType<aedButton>(Widget<aedWidget>("ask"));
		Assert.True(Widget<aedCheckBox>("check").Checked);
		Assert.Equal(0, Widget<aedRadioButtonGroup>("radios").SelectedButton);
		Assert.IsType<aedRadioButton>(Widget<aedWidget>("radio3"));
		Assert.True(Widget<aedTextBox>("password").PasswordMode);
		Assert.Equal(5, Widget<aedSpinner>("spinner").Value);
		Assert.Equal(3u, Widget<aedSlider>("slider").Value);
		Assert.Equal(aedOrientation.Vertical, Widget<aedScrollBar>("scrollbar").Orientation);
		Assert.IsType<aedComboBox>(Widget<aedWidget>("combo"));
		Assert.Equal(3, Widget<aedListBox>("list").Size);
		Assert.Equal(60, Widget<aedProgressBar>("progress").PercentValue);
		Assert.Equal("file:///dev/null", Widget<aedLinkLabel>("link").URL);
		Assert.Equal(aedJustifications.Center, Widget<aedStaticText>("wrapped").TextAlign);
		Assert.IsType<aedTab>(Widget<aedWidget>("tab2"));
		Assert.IsType<aedWindow>(Widget<aedWidget>("window"));
		Assert.IsType<aedStaticImage>(Widget<aedWidget>("image"));
		Assert.Equal(4, Widget<aedAnimatedImage>("animation").ImageBank.Size);
		Assert.IsType<aedFilmStrip>(Widget<aedWidget>("filmstrip"));
		Assert.Null(Widget<aedWidget>("none"));
		Assert.IsType<aedButton>(Widget<aedWidget>("after"));
	}
}
