/*
 * Checks the toolkit's shared resources against files the tests write at run time: themes, fonts,
 * language captions, the timer, the log file, the Utils converters and the DrawLibs primitives.
 * Each test goes through the static aedApplication and Utils entry points and reads the effect
 * back from widgets, return values or pixels.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Tao.Sdl;
using Xunit;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

/// <summary>T4 themes, T5 fonts, T6 language file, T7 timer, log, Utils and DrawLibs.</summary>
public class ResourceTests : Gui
{
	[Fact]
	public void T4_ThemesLoadFromFilesAndApplyToTheWidgetTree()
	{
		string file = Utils.GetAbsoluteFilePath("blue.thm");
		File.WriteAllText(file, "<theme name='blue' author='a' description='d'><defaultfont name='DejaVuSans' size='14' />" +
			"<settings progressBarSolid='false' /><colors><!-- text --><defaulttextcolor name='red' />" +
			"<colordefaultwidgetbackground red='10' green='20' blue='30' alpha='255' /></colors></theme>");
		Load("<button id='b' caption='Go' x='10' y='10' w='80' h='24' />");

		aedTheme theme = aedApplication.LoadTheme(file);
		// A second load of the same file returns the cached instance instead of parsing again.
		Assert.Same(theme, aedApplication.LoadTheme(file));
		Assert.Same(aedColor.Red, theme.DefaultTextColor);
		Assert.False(theme.ProgressBarSolid);
		Assert.Equal(14, theme.DefaultFontSize);

		aedApplication.SetTheme("blue");
		Assert.Same(theme, Widget<aedButton>("b").Theme);
		AssertColor(new aedColor(10, 20, 30, 255), Widget<aedButton>("b").BGColor);

		// Once unloaded, the same file yields a new instance, and the default theme is named
		// default.
		aedApplication.UnloadTheme("blue");
		Assert.NotSame(theme, aedApplication.LoadTheme(file));
		Assert.Equal("default", aedApplication.GetDefaultTheme().ThemeInfo.Name);
		Assert.Throws<FileLoadException>(() => aedApplication.LoadTheme("missing"));
		// '|' separates path parts, so themes|green.thm becomes themes/green.thm. Loading by the
		// bare name green finds it in the themes folder with the .thm extension added.
		Directory.CreateDirectory(Utils.GetAbsoluteFilePath("themes"));
		File.Copy(file, Utils.GetAbsoluteFilePath("themes|green.thm"), true);
		Assert.Equal("green.thm", aedApplication.LoadTheme("green").ThemeInfo.FileName);
	}

	[Fact]
	public void T5_FontsComeFromTheFontPathsOrMemoryAndAreCached()
	{
		aedFont font = aedApplication.RequestFont("DejaVuSans", 12);
		Assert.Same(aedApplication.RootWidget.Font, font);
		aedFont bold = aedApplication.RequestFont("DejaVuSans", 12, aedFontStyles.Bold);
		Assert.NotSame(font, bold);
		Assert.Equal(aedFontStyles.Bold, bold.FontStyle);
		// The cache lookup ignores case: dejavusans returns the bold font requested as DejaVuSans.
		Assert.Same(bold, aedApplication.RequestFont("dejavusans", 12, aedFontStyles.Bold));
		Assert.Null(aedApplication.RequestFont("NoSuchFont", 12));

		byte[] data = File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf");
		IntPtr memory = Marshal.AllocHGlobal(data.Length);
		Marshal.Copy(data, 0, memory, data.Length);
		// The font bytes stay in unmanaged memory under the name InMemory. At size 20 the font
		// comes out taller than the size-12 one, and a repeat request returns the cached instance.
		aedApplication.AddMemoryFont("InMemory", memory, data.Length);
		aedFont fromMemory = aedApplication.RequestFont("InMemory", 20);
		Assert.True(fromMemory.Height > font.Height);
		Assert.Same(fromMemory, aedApplication.RequestFont("InMemory", 20));
	}

	[Fact]
	public void T6_LanguageFileGivesCaptionsAndTheDialogsStandardCaptions()
	{
		// Before any file is loaded, caption 65000 already reads OK.
		Assert.Equal("OK", aedApplication.GetLanguageCaption(65000));
		string file = Utils.GetAbsoluteFilePath("english.lng");
		// The first line gives the language name, and each following line maps a number to a
		// caption; the caption $$7 then shows entry 7.
		File.WriteAllText(file, "English\n65000=Okay\n7=Hello\n");
		Load("<statictext id='t' caption='$$7' x='10' y='10' w='100' h='20' />");

		aedApplication.LoadLanguageResourceFile("en", file);

		Assert.Equal("en|English", aedApplication.Language);
		Assert.Equal("Hello", Widget<aedStaticText>("t").Caption);
		// Entry 65001 is absent from the file, so its built-in Yes remains.
		Assert.Equal("Yes", aedApplication.GetLanguageCaption(65001));
		aedDialogBox dialog = new aedDialogBox();
		dialog.ShowDialog();
		Assert.Equal("Okay", Widget<aedButton>("DLG_65000").Caption);

		// The line broken has no '=' to split on, and loading it throws IndexOutOfRangeException.
		File.WriteAllText(file, "English\n7=Hello\nbroken\n");
		Assert.Throws<IndexOutOfRangeException>(() => aedApplication.LoadLanguageResourceFile("en", file));
		File.WriteAllText(file, "English\n7=Hi\n"); // the broken file's reader was closed
	}

	[Fact]
	public void T7_TimerRaisesAlarmsUntilStopped()
	{
		aedTimer timer = new aedTimer();
		timer.AlarmTime = 20;
		int alarms = 0;
		// Interlocked keeps the count correct if alarms arrive on another thread.
		timer.TimerAlarm += delegate { Interlocked.Increment(ref alarms); };

		timer.Start();
		// At an AlarmTime of 20 over 300 ms, more than two alarms are expected. The count taken
		// after Stop must not grow during the next 100 ms.
		Thread.Sleep(300);
		timer.Stop();
		int counted = alarms;
		Thread.Sleep(100);

		Assert.True(counted > 2);
		Assert.Equal(counted, alarms);
		Assert.False(timer.IsEnabled);
	}

	[Fact]
	public void T7_LogWritesTheMessagesOfItsLevel()
	{
		aedLog log = aedApplication.Log;
		string file = Utils.GetAbsoluteFilePath("aedgui.log");

		// The assertions show what each level passes: NoticesOnly drops the error and keeps the
		// notice, All drops the debug line and keeps the error, and Debug writes debug messages.
		log.LogLevel = aedLogLevels.NoticesOnly;
		log.LogMessage(aedLogMessageType.Error, "error one");
		log.LogMessage(aedLogMessageType.Notice, "notice one");
		log.LogLevel = aedLogLevels.All;
		log.LogMessage(aedLogMessageType.Debug, "debug one");
		log.LogMessage(aedLogMessageType.Error, "error two");
		log.LogLevel = aedLogLevels.Debug;
		log.LogMessage(aedLogMessageType.Debug, "debug two");

		string text = File.ReadAllText(file);
		Assert.DoesNotContain("error one", text);
		Assert.DoesNotContain("debug one", text);
		Assert.Contains("aedGUI Notice == notice one", text);
		Assert.Contains("aedGUI Error == error two", text);
		Assert.Contains("aedGUI Debug == debug two", text);
	}

	[Fact]
	public void T7_UtilsConvertValuesAndPaths()
	{
		Assert.Equal(42, Utils.GetInt("42"));
		// A non-numeric string gives 0, and 70000, too big for a short, gives 0 rather than a
		// wrapped value.
		Assert.Equal(0, Utils.GetInt("x"));
		Assert.Equal(255, Utils.GetInt("ff", 16));
		Assert.Equal(0, Utils.GetShort(70000));
		Assert.True(Utils.GetBool('1'));
		Assert.True(Utils.GetBool("True"));
		// Only "True" counts as true here; yes gives false, and an empty string gives '_' from
		// GetChar.
		Assert.False(Utils.GetBool("yes"));
		Assert.Equal('_', Utils.GetChar(""));
		Assert.Equal(254, Utils.ProcessAlpha(255, 255));
		Assert.Equal(Directory.GetCurrentDirectory() + "/a/b.txt", Utils.GetAbsoluteFilePath("a|b.txt"));
		Assert.Equal(aedArrowTypes.ArrowLeft, Utils.GetArrowTypeFromButtonType(aedButtonTypes.ButtonArrowLeft));
		// A button type with no matching arrow throws a plain Exception.
		Assert.Throws<Exception>(() => Utils.GetArrowTypeFromButtonType(aedButtonTypes.Round));
	}

	[Fact]
	public void T7_DrawLibsDrawOnSurfaces()
	{
		IntPtr surface = DrawLibs.CreateSurface(0, 40, 40);
		DrawLibs.FillCircle(surface, 20, 20, 8, aedColor.Red);
		DrawLibs.DrawLine(surface, 0, 2, 39, 2, aedColor.Blue);
		// The rectangle is drawn only as an outline: its left edge at (0,35) is green, while
		// (5,35) inside it keeps the new surface's black.
		DrawLibs.DrawRect(surface, 0, 30, 39, 39, aedColor.Green);

		AssertColor(aedColor.Red, Pixel(surface, 20, 20));
		AssertColor(aedColor.Blue, Pixel(surface, 30, 2));
		AssertColor(aedColor.Green, Pixel(surface, 0, 35));
		AssertColor(aedColor.Black, Pixel(surface, 5, 35));
		Sdl.SDL_FreeSurface(surface);
	}
}
