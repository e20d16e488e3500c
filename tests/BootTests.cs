/*
 * Boots the game and checks its loading screen frame by frame. One frame in, the loading icon is
 * drawn once and MainNetwork does not exist. Each later frame with a see-through overlay must have
 * MainNetwork, no icon, and a lower alpha than the frame before, until the Startup object is gone.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootDrawsTheIconWhileLoadingThenFadesAndGoes()
	{
		Harness.Boot();
		Startup startup = Object.FindObjectsOfType<Startup>().FirstOrDefault();
		Harness.Frames(1);
		Assert.Null(GameObject.Find("MainNetwork"));
		var icon = EngineHost.DrawnTextures().Single(t => t.image.name == "LoadingIcon");
		// A 64-pixel square whose centre is at (960, 540).
		Assert.Equal(new Rect(928f, 508f, 64f, 64f), icon.position);

		float alpha = 1f;
		int frames = 1;
		while (startup != null && frames < 200)
		{
			Harness.Frames(1);
			frames++;
			var overlay = EngineHost.DrawnTextures().Where(t => t.image.name == "whitePixel").ToList();
			if (overlay.Count == 0 || overlay[0].color.a >= 1f)
				continue;
			Assert.NotNull(GameObject.Find("MainNetwork"));
			Assert.DoesNotContain(EngineHost.DrawnTextures(), t => t.image.name == "LoadingIcon");
			Assert.True(overlay[0].color.a < alpha, "the black overlay fades");
			alpha = overlay[0].color.a;
		}
		Assert.True(startup == null, "the boot object is gone once the fade is over");
		Assert.InRange(frames, 60, 75);
		Assert.True(alpha < 0.05f, "the overlay faded out");
		Assert.NotNull(GameObject.Find("MainNetwork"));
	}
}
