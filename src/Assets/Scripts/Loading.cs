using UnityEngine;

// The loading cube: while it lives, the game computes the end of a turn (GameLogic.EndTurn destroys it)
public class Loading : MonoBehaviour
{
	public float distanceToCamera = 5f;
	
	private GameLogic gameInfo;
	
	void Start()
	{
		gameInfo = (GameLogic)FindObjectOfType(typeof(GameLogic));
		gameInfo.isLoading = true;
		gameInfo.allowGameInputs = false;
		
		PlaceInFrontOfCamera();
		
		gameInfo.StartCoroutine(gameInfo.EndTurn());
	}
	
	void Update()
	{
		if(gameInfo.loadingCubeNeedsToReposition)
		{
			PlaceInFrontOfCamera();
			gameInfo.loadingCubeNeedsToReposition = false;
		}
	}
	
	private void PlaceInFrontOfCamera()
	{
		Transform cameraTransform = Camera.main.transform;
		transform.position = cameraTransform.position + cameraTransform.rotation * new Vector3(0, 0, distanceToCamera);
		transform.rotation = cameraTransform.rotation;
	}
}
