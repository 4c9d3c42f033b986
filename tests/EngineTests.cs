/*
 * Puts FPS and Profiler components on bare game objects in a Session and checks their readings
 * against the player's 30 frames a second and real elapsed time.
 */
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
	public void ProfilerTimesTheCodeBetweenStartAndStop()
	{
		using Session s = new Session();
		Profiler profiler = new GameObject("Profiler").AddComponent<Profiler>();
		Commands.Frames(1);
		profiler.StartProfile("turn");
		System.Threading.Thread.Sleep(200);   // code run within one frame
		profiler.StopProfile("turn");
		profiler.OutputProfile("turn");
		Assert.InRange(profiler.profiles["turn"].totalTime, 0.2f, 2f);
		Assert.Contains("turn: " + profiler.profiles["turn"].totalTime, s.Printed);
	}
}
