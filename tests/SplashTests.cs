/*
 * Checks the splash scene. It shows the company logo, then the game's sprite, then loads the
 * update scene by itself, and a tap on Touch skips ahead.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SplashTests
{
	[Fact]
	public void SplashShowsEachSpriteThenLoadsTheUpdateScene()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shell.Start(h.Settings);
			shell.Execute("wait 2");
			Assert.Contains("Logo  sprite:splash_company", shell.Execute("show"));

			bool secondShown = false;
			// Polls once per game second, for at most 18 seconds, and stops as soon as a second
			// scene has loaded.
			for (int second = 0; second < 18 && Engine.LoadedScenes.Count == 1; second++)
			{
				shell.Execute("wait 1");
				secondShown |= shell.Execute("show").Contains("sprite:splash_game");
			}

			Assert.True(secondShown);
			Assert.Equal(new[] { Scenes.Splash, Scenes.Update }, Engine.LoadedScenes.GetRange(0, 2));
			Assert.Empty(Engine.Errors);
		}
	}

	[Fact]
	public void OnlyTheFirstTapSkipsTheSplash()
	{
		using (Harness h = new Harness())
		{
			Shell shell = Shell.Start(h.Settings);
			shell.Execute("wait 0.5");
			shell.Execute("tap Touch");
			shell.Execute("tap Touch");
			shell.Execute("wait 0.1");

			// Exactly two scenes: the second tap must not load a further scene.
			Assert.Equal(new[] { Scenes.Splash, Scenes.Update }, Engine.LoadedScenes);
		}
	}
}
