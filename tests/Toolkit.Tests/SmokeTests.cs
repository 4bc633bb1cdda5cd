using Xunit;
using CyneRix.SDLWinMgr.aedGUI;

public class SmokeTests : Gui
{
	[Fact]
	public void ButtonClickRaisesEvent()
	{
		Load("<button id='b' caption='Go' x='10' y='10' w='80' h='24' />");
		int clicks = 0;
		Widget<aedButton>("b").MouseLeftButtonDown += delegate { clicks++; };
		Click(20, 20);
		Assert.Equal(1, clicks);
	}
}
