/*
 * Runs a demo window. It initializes SDL video and timer, sets an 800x600 screen and builds the
 * widget tree from the XML layout. It then polls events, updates the widgets by elapsed ticks and
 * redraws about every 20 ms until the window is closed or the quit menu item is clicked. A button
 * opens a name prompt, and the answer is written into a label.
 */
using System;
using Tao.Sdl;
using CyneRix.SDLWinMgr;
using CyneRix.SDLWinMgr.aedGUI;

/// <summary>
/// Shows every widget of the toolkit from one XML layout (layout.xml); start it from its output folder.
/// </summary>
internal sealed class Program
{
	private static bool running = true;

	private static void Main()
	{
		if ( Sdl.SDL_Init( Sdl.SDL_INIT_VIDEO | Sdl.SDL_INIT_TIMER ) != 0 )
		{
			throw new Exception( "SDL_Init failed: " + Sdl.SDL_GetError() );
		}

		IntPtr screen = Sdl.SDL_SetVideoMode( 800, 600, 32, Sdl.SDL_SWSURFACE );
		Sdl.SDL_WM_SetCaption( "aedGUI example", "aedGUI" );

		aedApplication.Initialize();
		aedApplication.AddFontPath( "/usr/share/fonts/truetype/dejavu/" );
		aedApplication.DefaultFontName = "DejaVuSans";
		new aedWidget( 800, 600 );
		aedApplication.SetBackgroundColor( new aedColor( 60, 90, 120, 255 ) );

		aedXmlFile layout = new aedXmlFile();
		layout.LoadFromFile( Utils.GetAbsoluteFilePath( "layout.xml" ), aedApplication.RootWidget );
		layout.Dispose();

		aedMenuBar menuBar = (aedMenuBar)aedApplication.RootWidget.FindWidget( "menubar" );
		// Both ways of quitting only clear running, so the loop finishes its current frame before
		// cleanup.
		menuBar.FindMenuItem( "quit" ).MouseLeftButtonDown += delegate { running = false; };
		aedApplication.RootWidget.FindWidget( "ask" ).MouseLeftButtonDown += new aedEventHandler( askName );

		Sdl.SDL_Event evt = new Sdl.SDL_Event();
		int last = Sdl.SDL_GetTicks();

		while ( running )
		{
			while ( aedApplication.PollEvent( ref evt ) )
			{
				if ( evt.type == Sdl.SDL_QUIT ) { running = false; }
			}

			int now = Sdl.SDL_GetTicks();
			// Passes the milliseconds since the previous frame, so widget timing follows real time
			// rather than the frame count.
			aedApplication.RootWidget.UpdateAllChildren( (uint)( now - last ) );
			last = now;

			aedApplication.RenderAll();
			Sdl.SDL_Flip( screen );
			Sdl.SDL_Delay( 20 );
		}

		aedApplication.Dispose();
		Sdl.SDL_Quit();
	}

	private static void askName( object sender, aedEventArgs e )
	{
		aedDialogBox dialog = new aedDialogBox();
		dialog.Caption = "Hello";
		dialog.Message = "What is your name?";
		dialog.DialogStyle = DialogBoxStyle.OkCancel;
		dialog.TextPrompt = true;
		dialog.StateChanged += new aedEventHandler( nameEntered );
		dialog.ShowDialog();
	}

	private static void nameEntered( object sender, aedEventArgs e )
	{
		aedDialogBox dialog = (aedDialogBox)sender;
		// Cancel shows a fixed placeholder; any other result shows the typed text.
		string answer = ( (DialogBoxResult)e.Data == DialogBoxResult.Cancel ) ? "(cancelled)" : dialog.TextValue;

		aedApplication.RootWidget.FindWidget( "answer" ).Caption = "Answer: " + answer;
		dialog.Dispose();
	}
}
