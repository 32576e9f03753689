/*
 * Starts at the welcome level and checks that image1 fades and that the menu loads within ten
 * frames with one GlobalParam and the saved status, then that reloading still leaves a single
 * GlobalParam.
 */
using UnityEngine;
using Xunit;

public class WelcomeTests : Game
{
	[Fact]
	public void Welcome_FadesKeepsOneGlobalParamAndLoadsTheTrackMenu()
	{
		Start(0);
		float fMinOpacity = 1;
		for (int i = 0; i < 10 && Application.loadedLevel == 0; i++)
		{
			fMinOpacity = Mathf.Min(fMinOpacity, El("image1").opacity);
			Levels.Run(1);
		}
		Assert.True(fMinOpacity < 1);
		Assert.Equal(1, Application.loadedLevel);
		Assert.Single(All<GlobalParam>());
		Assert.Contains("WordGUIStatus=555", Saved("PlayerPrefs.txt"));
		Assert.Equal(10, GlobalParam.g_nWorldGUIStage);

		Application.LoadLevel(0);
		Levels.Run(3);
		Assert.Single(All<GlobalParam>());
	}
}
