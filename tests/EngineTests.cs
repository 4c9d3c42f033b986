using System;
using UnityEngine;
using Xunit;

public class EngineTests
{
	[Fact]
	public void FpsReadsAboutThirtyFramesASecond()
	{
		using Session s = new Session();
		FPS fps = new GameObject("FPS").AddComponent<FPS>();
		Commands.Frames(30);
		Assert.Equal("30.00", fps.GetFPS());
	}

	[Fact]
	public void ProfilerTimesANamedProfileAcrossFrames()
	{
		using Session s = new Session();
		Profiler profiler = new GameObject("Profiler").AddComponent<Profiler>();
		Commands.Frames(1);
		profiler.StartProfile("turn");
		Commands.Frames(15);
		profiler.StopProfile("turn");
		profiler.OutputProfile("turn");
		Assert.Equal(0.5f, profiler.profiles["turn"].totalTime, 3);
		Assert.Contains("turn: 0.5", s.Printed);
	}
}
