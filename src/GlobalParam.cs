using UnityEngine;

public class GlobalParam : MonoBehaviour {

	/// <summary>
	/// Static, so one value is shared by all instances.
	/// </summary>
	static public int		g_nWorldGUIStage = 0;


	// Use this for initialization
	void Awake () 
	{
		// Keeps this object from being destroyed when a new scene loads.
		DontDestroyOnLoad(this);
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
