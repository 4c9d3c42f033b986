using UnityEngine;
using System.Collections.Generic;

public class Profiler : MonoBehaviour {
	public struct Profile {
		public string name; //The profile's name
		public float totalTime; //How long did it take to run (in seconds)
		public float startTime; //Internal: time at which the profile was started
		
		public Profile(string givenName) {
			name = givenName;
			totalTime = startTime = 0;
		}
	}
	
	private float totalTime; //For how long has this profiler been running?
	private bool isRunning; //Flags whether this time is running or not
	
	// --- Collection of profiles ---
	public Dictionary<string, Profile> profiles;
	
	// --- Initialization ---
	void Start() {
		totalTime = 0;
		isRunning = true;
		profiles = new Dictionary<string, Profile>();
	}
	
	void Update() {
		if (isRunning)
		{
			// Unlike the profiles, this total uses scaled frame time and stops growing after Stop.
			totalTime += Time.deltaTime;
		}
	}
	
	void Stop() {
		isRunning = false;
	}
	
	/// <summary>
	/// Needs Start to have run first, since profiles stays null until then.
	/// </summary>
	public void StartProfile(string profileName) {
		//Add the profile if we haven't already
		if (profiles.ContainsKey(profileName) == false) {
			profiles.Add(profileName, new Profile(profileName));
		}
		
		//Set the profile's starting time to the current time.
		var currentProfile = profiles[profileName];
		// Profile is a struct, so the changed copy must be written back or the start time is lost.
		currentProfile.startTime = Time.realtimeSinceStartup;
		profiles[profileName] = currentProfile;
	}
	
	public void StopProfile(string profileName) {
		//Break out immediately if profile doesn't exist
		if (profiles.ContainsKey(profileName) == false) {
			return;
		}
		
		//Measure how long this profile went for by subtracting the profile's start time
		//from the current time.
		var currentProfile = profiles[profileName];
		// Overwrites rather than adds, so totalTime holds only the latest run;
		// realtimeSinceStartup ignores timeScale.
		currentProfile.totalTime = Time.realtimeSinceStartup - currentProfile.startTime;
		profiles[profileName] = currentProfile;
	}
	
	public void OutputProfile(string profileName) {
		Profile prof;
		if(profiles.TryGetValue(profileName, out prof) == true)
		{
			Debug.Log(prof.name + ": " + prof.totalTime);
		}
	}
	
	public void StopAndOutputProfile(string profileName)
	{
		//Break out immediately if profile doesn't exist
		if (profiles.ContainsKey(profileName) == false) {
			return;
		}
		
		//Measure how long this profile went for by subtracting the profile's start time
		//from the current time.
		var currentProfile = profiles[profileName];
		currentProfile.totalTime = Time.realtimeSinceStartup - currentProfile.startTime;
		profiles[profileName] = currentProfile;
		Debug.Log(currentProfile.name + ": " + currentProfile.totalTime);
	}
}
