using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootDrawsTheIconWhileLoadingThenFadesAndGoes()
	{
		Harness.Boot();
		Startup startup = Object.FindObjectOfType<Startup>();
		Harness.Frames(1);
		Assert.Null(GameObject.Find("MainNetwork"));
		var icon = EngineHost.DrawnTextures().Single(t => t.image.name == "LoadingIcon");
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

	[Fact]
	public void HubIconPulsesFasterWhileInUse()
	{
		Harness.BootToScene();
		Hub_Icon icon = new GameObject("Icon").AddComponent<Hub_Icon>();
		Assert.True(Range(icon, 30) < 0.07f, "half a slow pulse covers at most half the range");
		// At SpeedLerp 1 the pulse runs four times as fast: half a second covers the whole range.
		icon.SpeedLerp = 1f;
		float range = Range(icon, 30);
		Assert.InRange(range, 0.11f, 0.12f);
	}

	static float Range(Hub_Icon icon, int frames)
	{
		float min = 2f, max = 0f;
		for (int i = 0; i < frames; i++)
		{
			Harness.Frames(1);
			min = Mathf.Min(min, icon.transform.localScale.x);
			max = Mathf.Max(max, icon.transform.localScale.x);
			Assert.InRange(icon.transform.localScale.x, 0.94f, 1.06f);
		}
		return max - min;
	}

	[Fact]
	public void HubOutlineAddsAnOutlineFollowingTheColour()
	{
		Harness.BootToScene();
		GameObject go = new GameObject("Station");
		Renderer renderer = go.AddComponent<MeshRenderer>();
		go.AddComponent<Hub_Outline>();
		Harness.Frames(2);
		Assert.Equal(2, renderer.materials.Length);
		Material outline = renderer.materials[1];
		Assert.Equal("2DOutline", outline.shader.name);
		Assert.Equal(0.3f, outline.GetFloat("_ASEOutlineWidth"));
		renderer.materials[0].color = new Color(0.8f, 0.4f, 0.2f, 1f);
		Harness.Frames(1);
		Color c = renderer.materials[1].GetColor("_ASEOutlineColor");
		Assert.Equal(0.2f, c.r, 3);
		Assert.Equal(0.1f, c.g, 3);
		Assert.Equal(0.25f, c.a, 3);
	}
}
