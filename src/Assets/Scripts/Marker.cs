using UnityEngine;

// The marker beside an army's side of the board: it blinks while that army is to play
public class Marker : MonoBehaviour
{
	public float blinkPeriod = 0.5f;
	
	public bool isBlinking {get; private set;}
	private float lastBlinkTime;
	
	void Update()
	{
		if(isBlinking && Time.time - lastBlinkTime >= blinkPeriod)
		{
			renderer.enabled = !renderer.enabled;
			lastBlinkTime = Time.time;
		}
	}
	
	public void StartBlinking()
	{
		isBlinking = true;
		lastBlinkTime = Time.time;
	}
	
	public void StopBlinking()
	{
		isBlinking = false;
		renderer.enabled = true;
	}
}
