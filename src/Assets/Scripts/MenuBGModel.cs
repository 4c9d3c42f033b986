using UnityEngine;

public class MenuBGModel : MonoBehaviour {
	
	public float yRotationSpeed;
	
	private float yRotation;
	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Kept in its own field rather than read back from eulerAngles, so the spin accumulates
		// steadily at a per-second rate.
		yRotation += yRotationSpeed * Time.deltaTime;
		transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, yRotation, transform.rotation.eulerAngles.z);
	}
	
	void FixedUpdate()
	{
	}
}
