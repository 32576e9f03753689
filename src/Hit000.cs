using UnityEngine;

public class Hit000 : MonoBehaviour {

	float g_falpha = 1;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Runs every frame, so any other colour set on this material is overwritten.
		renderer.material.color = new Color(1,1,1,g_falpha);
	}
}
