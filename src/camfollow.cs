/*
 * Moves the attached camera after a target every frame, choosing a chase view or one of two close
 * views from the shared view setting.
 */
using UnityEngine;

public class camfollow : MonoBehaviour {
	
	public Transform target;
	public float distance    = 3.95f;
	public float targetHeight= 5.5f; 
	public static float CamFOV = 60;
	public float targetLookAtHeight= 1.5f;
	
	
	
	private float x;
    private float y;


	//Camera
	public static Vector3 g_v3camPos;
	public static Vector3 g_v3camLookAt;
	
	private int   g_nViewType;
	
	private  Vector3   g_v3LastForward;
	
	

	//----------------------
			
			// Use this for initialization
	void Start () {
		CamFOV     = 60;
		x = transform.eulerAngles.x;
		y = transform.eulerAngles.y;
		g_nViewType = gDat_Battle.g_nSet_View;
	}
	
	// Update is called once per frame
	void Update () {
		if (!target)
			return;
		
		
		camera.fieldOfView = CamFOV;
		
		if(gDat_Battle.g_nSet_View == 0)
		{
			// Eases yaw 20% of the remaining gap toward the target's heading each frame; pitch
			// stays at its start value.
			y = Mathf.LerpAngle(transform.eulerAngles.y, target.eulerAngles.y, 0.2f);            
			
			transform.rotation    = Quaternion.Euler(x, y, 0);
			
			// With the defaults the camera sits 3.95/1.8≈2.19 units behind along its own forward
			// and 5.5/1.5≈3.67 units above the target.
			transform.position    = target.position - (transform.rotation * Vector3.forward * distance/1.8f + new Vector3(0,-targetHeight/1.5f,0));
		}
		else if(gDat_Battle.g_nSet_View == 1)
		{
			// Faces halfway between the current and target forward, placed 0.1 ahead of and 0.08
			// above the target.
			Vector3 v3TgtDir  = Vector3.Lerp(transform.forward, target.forward, 0.5f);
			Vector3 v3NewPos  = v3TgtDir * 0.1f + target.position;
			v3NewPos.y += 0.08f;
			
			transform.position    =  v3NewPos;   
			transform.LookAt(v3NewPos + v3TgtDir);
		}
		else
		{
			Vector3 v3TgtDir  = Vector3.Lerp(transform.forward, target.forward, 0.5f);
			Vector3 v3NewPos  = v3TgtDir * 0.1f + target.position;
			v3NewPos.y += 0.08f;
			
			transform.position    =  v3NewPos;   
			// Passing target.up lets the camera roll with the target, unlike the view above.
			transform.LookAt(v3NewPos + v3TgtDir, target.up);
		}
		
		
		

		
		
		
	}
}
