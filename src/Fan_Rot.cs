using UnityEngine;

public class Fan_Rot : MonoBehaviour {

	float fAngle;
	Vector3 g_v3InitAngle;

	// Use this for initialization
	void Start () {
		g_v3InitAngle = transform.eulerAngles;

	}
	
	// Update is called once per frame
	void Update () {
		// Turns 50 degrees per second about X, keeping the starting Y and Z.
		fAngle += Time.deltaTime*50;

		float fT = fAngle;


		// Only the copy is wrapped; fAngle itself keeps growing.
		if(fT > 360)
			fT-=360;

		if(fT< -360)
			fT+=360;

		transform.rotation = Quaternion.Euler(fT,g_v3InitAngle.y,g_v3InitAngle.z);
	}
}
