using UnityEngine;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void Lobby_reaches_ready_touch_after_the_start_up_popups()
	{
		using var h = new Harness("DrillerMain");
		var lobby = h.Get<DrillerMainScene>("DrillerMain");
		Assert.True(h.TapThrough(() => lobby.m_UI_SATATE == DrillerMainScene.UI_STATE.READY_TOUCH), h.Show() + h.Output);
		Assert.Equal(STD.I.m_myNick, h.LabelText("DrillerMain/UI/Top/Label_nick"));
	}
}
