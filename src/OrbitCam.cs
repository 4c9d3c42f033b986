/*
 * Orbits the main camera around a target transform using yaw x, pitch y and distance, and responds
 * to touch input routed through the entity base. Every placement sets the position to the rotation
 * applied to (0, 0, -distance) plus the target position, so the camera faces the target. Drags
 * rotate, pinches zoom, and a double tap re-centres on the object named Center. ChangeView cycles
 * through preset army views and saves and restores the current player's own view, using the
 * GameLogic reference that Start looks up.
 */
using UnityEngine;

public class OrbitCam : BaseEntity {
	private GameLogic gameInfo;
	public Transform target;
	public float distance = 10.0f;
	public float zoomSpeed = 1.0f;
	/// <summary>
	/// Yaw and pitch in degrees; ClampAngle keeps pitch within yMinLimit..yMaxLimit.
	/// </summary>
	private float x = 0.0f;
	private float y = 0.0f;
	public float distanceMin = 5.0f;
	public float distanceMax = 40.0f;
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	public float yMinLimit = -20f;
	public float yMaxLimit = 80f;
	private Vector2 startTouchPosition;
	private Vector2 lastTouchPosition;
    public E_Army currentView;
    public float armiesViewDistance = 35f;
    public float yArmies = 44.0f;
    /// <summary>
    /// Preset yaws for the army views, 120 degrees apart.
    /// </summary>
    private float xWhite = 0f;
    private float xBlack = -120f;
    private float xGrey = -240f;
    /// <summary>
    /// The current player's own view, saved when ChangeView leaves it and restored when the cycle
    /// returns to it.
    /// </summary>
    public float xBackup;
    public float yBackup;
    public float distanceBackup;
    public Transform targetBackup;
	
	protected override void Start () {
		gameInfo = (GameLogic)FindObjectOfType(typeof(GameLogic));
        Vector3 angles = Camera.mainCamera.transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		
		y = ClampAngle(y, yMinLimit, yMaxLimit);
		
        Quaternion rotation = Quaternion.Euler(y, x, 0);
        Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
		
        Camera.mainCamera.transform.rotation = rotation;
        Camera.mainCamera.transform.position = position;
        xBackup = x;
        yBackup = y;
        distanceBackup = distance;
        targetBackup = target;
    }

	protected override void Update () {
		base.Update();
	}

	public override void TouchBegin (Vector2 touchPosition) {
		startTouchPosition = touchPosition;
		lastTouchPosition = startTouchPosition;
	}
	
	public override void TouchEnd (Vector2 touchPosition) {
		
	}

	public override void TouchUpdate (Vector2 touchPosition) {
		if (target && lastTouchPosition != touchPosition) {
			// Horizontal drags turn the opposite way when the touch began at or below half the
			// screen height. With xSpeed 250, a 10-unit drag in x changes yaw by 10 * 250 * 0.02 =
			// 50 degrees.
			if (startTouchPosition.y <= Screen.height / 2) {
				x += (touchPosition.x - lastTouchPosition.x) * xSpeed * 0.02f;
			} else {
				x -= (touchPosition.x - lastTouchPosition.x) * xSpeed * 0.02f;
			}
			
			y -= (touchPosition.y - lastTouchPosition.y) * ySpeed * 0.02f;

			y = ClampAngle(y, yMinLimit, yMaxLimit);
			
			Quaternion rotation = Quaternion.Euler(y, x, 0);
			Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
			
			Camera.mainCamera.transform.rotation = rotation;
		    Camera.mainCamera.transform.position = position;
			
			lastTouchPosition = touchPosition;
		}
	}
	
	public override void MultiTouchUpdate (Vector2[] touchPositions) {
		float pinchDistance = Vector2.Distance(touchPositions[0], touchPositions[1]);
		// Spreading the fingers makes the difference negative, which shortens distance and moves
		// the camera closer. Only the first two positions are read, so the array needs at least
		// two.
		Zoom(lastMultiTouchDistance - pinchDistance);
		lastMultiTouchDistance = pinchDistance;
	}
	
	public override void DoubleTapBegin(Vector2 touchPosition) {
		SetTarget(GameObject.Find("Center").transform);
	}
    
	/// <summary>
	/// Wraps the angle by 360 only once, and only when it lies outside -360..360, then clamps it.
	/// For example, 370 becomes 10 before clamping.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max) {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }

	/// <summary>
	/// Distance stays within distanceMin..distanceMax. The camera keeps its current rotation and
	/// moves only along its view axis.
	/// </summary>
	public void Zoom(float dist) {
		distance += zoomSpeed * dist;
		
		if (distance > distanceMax) {
			distance = distanceMax;
		} else if (distance < distanceMin) {
			distance = distanceMin;
		}
		
		Vector3 position = Camera.mainCamera.transform.rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
		
		Camera.mainCamera.transform.position = position;
	}

	/// <summary>
	/// The angles are re-read from the camera, so the view direction is kept while the orbit centre
	/// moves.
	/// </summary>
	public void SetTarget (Transform newTarget) {
		target = newTarget;
		
		Vector3 angles = Camera.mainCamera.transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		
		y = ClampAngle(y, yMinLimit, yMaxLimit);
		
        Quaternion rotation = Quaternion.Euler(y, x, 0);
        Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
		
        Camera.mainCamera.transform.rotation = rotation;
        Camera.mainCamera.transform.position = position;
	}
	
	public void ChangeView ()
{
    if (currentView == gameInfo.GetCurrentPlayer())
    {
        xBackup = x;
        yBackup = y;
        distanceBackup = distance;
        targetBackup = target;
        target = GameObject.Find ("Center").transform;    
    }
    // Steps to the next of three army values by taking the index modulo 3.
    currentView = (E_Army)(((int)currentView + 1) % 3);
    if (currentView == gameInfo.GetCurrentPlayer())
    {
        x = xBackup;
        y = yBackup;
        distance = distanceBackup;
        target = targetBackup;               
    }
    else 
    {
        if (currentView == E_Army.White)
            x = xWhite;
        else if (currentView == E_Army.Grey)
            x = xGrey;
        else if (currentView == E_Army.Black)
            x = xBlack;
        y = yArmies;    
        distance = armiesViewDistance;
    }
    y = ClampAngle(y, yMinLimit, yMaxLimit);
    Quaternion rotation = Quaternion.Euler(y, x, 0);
    Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
    Camera.mainCamera.transform.rotation = rotation;
    Camera.mainCamera.transform.position = position;
}
}
