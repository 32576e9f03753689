using UnityEngine;

public class SndControl : MonoBehaviour {

	// Use this for initialization
	void Start () {

		// A sound setting of 1 plays the first AudioSource on this object or its children; without
		// one, this throws.
		if(gDat_Battle.g_nSet_SW_Snd == 1)
		{
			AudioSource	Sound = GetComponentInChildren<AudioSource>();
			Sound.Play();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
