using UnityEngine;

public class FPS: MonoBehaviour {
	
	// It calculates frames/second over each updateInterval,
	// so the value does not keep changing wildly.
	//
	// It is also fairly accurate at very low FPS counts (<10).
	// We do this not by simply counting frames per interval, but
	// by accumulating FPS for each frame. This way we end up with
	// correct overall FPS even if the interval renders something like
	// 5.5 frames.
	public float updateInterval = 0.5f;
	
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval
	private float fps; // FPS of the last interval
	 
	void Start()
	{
		timeleft = updateInterval;
	}
	
	void Update()
	{
		if( timeleft <= 0.0 )
		{
			// Average of the per-frame rates, e.g. 1250 accumulated over 25 frames gives 50.
			fps = accum/frames;
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
 
		timeleft -= Time.deltaTime;
		// Adds this frame's rate scaled by timeScale, so a 0.02 s frame at timeScale 1 adds 50.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
	}
	
	public string GetFPS() {
		return "" + (fps.ToString("f2"));
	}
}
