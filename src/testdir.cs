using UnityEngine;

public class testdir : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{

		// Points this object at the fixed world point (0,1,0) each frame, whatever its own
		// position.
		Vector3 v3Pos = new Vector3(0,1,0);

		transform.LookAt(v3Pos);
	
	}
}
