/*
 * Fades out a welcome image over a few frames, then stores a status value, sets the global stage
 * and loads scene 1. Awake first makes sure a GlobalParam object exists.
 */
using System;

using iGUI;

using UnityEngine;

public class iGUICode_Welcome : MonoBehaviour
{
	private static iGUICode_Welcome instance;
	
	private float g_fOpacity = 1.5f;
	
	void Awake()
	{
		instance = this;
		
		bool bHasGlobalParam = false;
		
		GameObject[] aAllObj = FindSceneObjectsOfType( typeof(GameObject) ) as GameObject[];
		
		foreach( GameObject cTemp in aAllObj )
		{
			// Any name containing GlobalParam counts, including an instantiated clone, so a second
			// prefab copy is not loaded.
			if( cTemp.name.Contains( "GlobalParam" ) )
			{
				bHasGlobalParam = true;
				break;
			}
		}
		
		//初始化全局參數
		if( !bHasGlobalParam )
		{
			GameObject cTemp = Resources.Load( "PreFab/GlobalParam", typeof(GameObject) ) as GameObject;
			Instantiate( cTemp );
		}
	}
	
	public static iGUICode_Welcome getInstance()
	{
		return instance;
	}
	
	
	void Update()
	{
		if( g_fOpacity < 1.0f )
		{
			image1.opacity = g_fOpacity;
		}
		
		// Starting at 1.5, frames three and four set opacity to 0.5 and then 0. The value then
		// drops to -0.5, which triggers the scene load.
		g_fOpacity -= 0.5f;
        if( g_fOpacity < 0.0f )
        {
		    PreviewLabs.PlayerPrefs.SetInt( "WordGUIStatus", 555 );
		    GlobalParam.g_nWorldGUIStage = 10;
		    Application.LoadLevel(  1 );	
	    }
	}
	
    [HideInInspector] public iGUIContainer container1;
    [HideInInspector] public iGUIImage image1;
    [HideInInspector] public iGUIRoot root1;
}
