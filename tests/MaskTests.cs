/*
 * Checks through xUnit that MaskCache.Load returns one shared mask per path, retries a path that
 * failed, and loads anew under a resource editor, and that HitTest reads alpha at a point given as
 * fractions of width and height.
 */
using System;
using System.IO;
using Engine;
using Engine.MathEx;
using Masks;
using Xunit;

// One class, so that the tests that set EngineApp.Instance never run beside the others.
public class MaskTests
{
	// mask.png is 4 x 2, all white; alpha row 0: 127, 128, 0, 0; row 1: 0, 0, 0, 255.
	[Fact]
	public void LoadsOnceAndHitTestsByAlpha()
	{
		MaskCache.Mask mask = MaskCache.Load("mask.png");
		Assert.Same(mask, MaskCache.Load("mask.png"));
		// 0.25 of width 4 is column 1, row 0, alpha 128, a hit; (0, 0) has alpha 127, a miss, so
		// the cut lies between them.
		Assert.True(mask.HitTest(new Vec2(0.25f, 0)));
		Assert.False(mask.HitTest(new Vec2(0, 0)));
		Assert.False(mask.HitTest(new Vec2(0.25f, 0.5f)));
	}

	[Fact]
	public void FactorOneLandsOnTheLastColumnAndRow()
	{
		Assert.True(MaskCache.Load("mask.png").HitTest(new Vec2(1, 1)));
	}

	[Fact]
	public void AFailedLoadIsRetried()
	{
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
		Assert.Null(MaskCache.Load(path));
		File.Copy("mask.png", path);
		Assert.NotNull(MaskCache.Load(path));
		File.Delete(path);
	}

	[Fact]
	public void AResourceEditorLoadsAnewEachTime()
	{
		EngineApp.Instance = new EngineApp { IsResourceEditor = true };
		try
		{
			Assert.NotSame(MaskCache.Load("mask.png"), MaskCache.Load("mask.png"));
		}
		finally
		{
			// Cleared so later tests run with no engine instance.
			EngineApp.Instance = null;
		}
	}
}
