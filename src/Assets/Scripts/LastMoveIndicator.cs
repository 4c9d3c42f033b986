/*
 * Shows the move arrow only while a path is set and display is on. SetNewPath centres the arrow
 * and turns it along the move, Display switches showing, and Disable forgets the path but keeps
 * the display choice.
 */
using UnityEngine;

// An arrow laid over the board from the start of a move to its end
public class LastMoveIndicator : MonoBehaviour
{
	public bool hasPath {get; private set;}
	private bool displayed;
	public Vector3 start {get; private set;}
	public Vector3 end {get; private set;}
	
	void Awake()
	{
		renderer.enabled = false;
	}
	
	public void SetNewPath(Vector3 startPosition, Vector3 endPosition)
	{
		start = startPosition;
		end = endPosition;
		hasPath = true;
		
		transform.position = (start + end) / 2;
		Vector3 direction = end - start;
		// The yaw is atan2(x, z), so a move along +x gives 90 degrees.
		transform.rotation = Quaternion.Euler(0, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, 0);
		renderer.enabled = displayed;
	}
	
	public void Display(bool show)
	{
		displayed = show;
		renderer.enabled = show && hasPath;
	}
	
	public void Disable()
	{
		hasPath = false;
		renderer.enabled = false;
	}
}
