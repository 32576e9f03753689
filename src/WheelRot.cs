/*
 * The wheel spins in proportion to how far the root object moved since the last frame, and copies
 * its parent's orientation. When g_nYTurn is 1 it also exaggerates the parent's yaw change to show
 * steering.
 */
using UnityEngine;


public class WheelRot : MonoBehaviour {

	float	fAngle;

	Vector3 g_v3LastPos;

	float	g_fLastY;

	public	int	g_nYTurn = 1;

	// Use this for initialization
	void Start () 
	{
		g_v3LastPos = Vector3.zero;

	}
	
	// Update is called once per frame
	void Update () {

		// g_v3LastPos starts at zero, so on the first frame the amount is the root's distance from
		// the origin, which gives one large spin.
		float	fAmount = Vector3.Magnitude(transform.root.position - g_v3LastPos);
		g_v3LastPos = transform.root.position;

		// For example, moving 0.1 units in a 0.02-second frame adds 0.02*500*0.1*10 = 10 degrees.
		fAngle += Time.deltaTime*500*fAmount*10;

		float	fPitch = transform.parent.rotation.eulerAngles.x + fAngle;

		if(fPitch > 360)
			fPitch-=360;

		if(fPitch< -360)
			fPitch+=360;

		float	fTurn = transform.parent.rotation.eulerAngles.y - g_fLastY;

		transform.rotation = transform.parent.rotation;

		if(g_nYTurn == 1)
		{
			// The yaw change since the last frame is scaled by 15, so a 2-degree turn shows as 30
			// degrees of extra wheel angle.
			transform.rotation = Quaternion.Euler(fPitch,transform.parent.rotation.eulerAngles.y+fTurn*15,transform.parent.rotation.eulerAngles.z);
		}
		else
		{
			transform.rotation = Quaternion.Euler(fPitch,transform.parent.rotation.eulerAngles.y,transform.parent.rotation.eulerAngles.z);
		}
			
		g_fLastY = transform.parent.rotation.eulerAngles.y;


	}
}
