/*
 * Holds new-game choices (mode, plus three AI flags and difficulties) in an object that Start
 * keeps alive across scene loads.
 */
using UnityEngine;

public class NewGameParameters : MonoBehaviour {
	
	public E_GameMode gameMode = E_GameMode.LastManStanding;
	public bool[] aiPlayers;
	public int[] aiDifficulties;
	public bool isFreeVersion;
	
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
		aiPlayers = new bool[3];
		aiDifficulties = new int[3];
		
		isFreeVersion = false;
	}
}
