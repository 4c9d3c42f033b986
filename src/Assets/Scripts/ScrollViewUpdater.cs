using UnityEngine;

public class ScrollViewUpdater : MonoBehaviour {
	
	public Rect myScrollViewRect;
	
	public float yPos;
	
	// Use this for initialization
	void Start () {
		yPos = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Only the first touch scrolls; its vertical drag inside the rect accumulates into yPos.
		if(Input.touchCount > 0)
		{
			Touch touch = Input.touches[0];
			
			if(touch.phase == TouchPhase.Moved)
			{
				if(myScrollViewRect.Contains(touch.position))
				{
					yPos += Input.touches[0].deltaPosition.y;
				}
			}
		}
	}
}
