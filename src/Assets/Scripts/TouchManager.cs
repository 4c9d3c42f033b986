/*
 * Each frame reads the touches and routes them to the BaseEntity hit by a raycast, falling back to
 * the OrbitCam. With two or more fingers, multi-touch begin, update and end go to the entity
 * picked when the first finger went down, else to the OrbitCam. One finger gets tap or double-tap
 * begin, update and end calls. touchedEntity, isDoubleTap and isMultiTouch carry a touch across
 * frames, while lastTappedEntity and lastTapTime link one tap to the next.
 */
using UnityEngine;

// Turns the touches of the screen into the calls of the BaseEntity they land on
public class TouchManager : MonoBehaviour
{
	public float doubleTapDelay = 0.3f;
	
	private OrbitCam orbitCam;
	
	// the touch in progress
	private BaseEntity touchedEntity;
	private bool isDoubleTap;
	private bool isMultiTouch;
	
	// the last tap, to recognise a double tap
	private BaseEntity lastTappedEntity;
	private float lastTapTime = -1f;
	
	void Start()
	{
		orbitCam = (OrbitCam)FindObjectOfType(typeof(OrbitCam));
	}
	
	// The entity under a screen point: the orbit cam when no entity is hit
	private BaseEntity EntityAt(Vector2 position)
	{
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit))
		{
			BaseEntity entity = hit.transform.gameObject.GetComponent(typeof(BaseEntity)) as BaseEntity;
			if(entity)
				return entity;
		}
		return orbitCam;
	}
	
	void Update()
	{
		if(Input.touchCount == 0)
			return;
		
		Touch[] touches = Input.touches;
		
		if(touches.Length >= 2)
		{
			Vector2[] positions = new Vector2[] { touches[0].position, touches[1].position };
			if(touches[0].phase == TouchPhase.Began)
				touchedEntity = EntityAt(touches[0].position);
			BaseEntity entity = touchedEntity ? touchedEntity : orbitCam;
			
			if(!isMultiTouch || touches[0].phase == TouchPhase.Began || touches[1].phase == TouchPhase.Began)
			{
				isMultiTouch = true;
				entity.MultiTouchBegin(positions);
			}
			else if(touches[0].phase == TouchPhase.Ended || touches[1].phase == TouchPhase.Ended)
			{
				entity.MultiTouchEnd(positions);
			}
			else
			{
				entity.MultiTouchUpdate(positions);
			}
			return;
		}
		
		Touch touch = touches[0];
		
		if(touch.phase == TouchPhase.Began)
		{
			isMultiTouch = false;
			touchedEntity = EntityAt(touch.position);
			// A double tap needs the same entity as the last tap and must begin no more than
			// doubleTapDelay after that tap began. Example: taps on one tile at 1.0 s and 1.25 s
			// make a double tap. Clearing lastTappedEntity then makes a third tap a plain one.
			isDoubleTap = touchedEntity == lastTappedEntity && Time.time - lastTapTime <= doubleTapDelay;
			
			if(isDoubleTap)
			{
				lastTappedEntity = null;
				touchedEntity.DoubleTapBegin(touch.position);
			}
			else
			{
				lastTappedEntity = touchedEntity;
				lastTapTime = Time.time;
				touchedEntity.TouchBegin(touch.position);
			}
		}
		else if(!touchedEntity || isMultiTouch)
		{
			if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				isMultiTouch = false;
		}
		else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			if(isDoubleTap)
				touchedEntity.DoubleTapEnd(touch.position);
			else
				touchedEntity.TouchEnd(touch.position);
			touchedEntity = null;
		}
		else if(isDoubleTap)
		{
			touchedEntity.DoubleTapUpdate(touch.position);
		}
		else if(touchedEntity.isAnchoredToTouch)
		{
			touchedEntity.TouchUpdate(touch.position);
		}
		else
		{
			// For an entity not anchored to the touch, each move goes to whatever lies under the
			// finger now.
			EntityAt(touch.position).TouchUpdate(touch.position);
		}
	}
}
