/*
 * Up to three tables are loaded from XML text assets under Resources/xml into static lists of
 * cars, items and scenes. Start rebuilds each list empty and fills only the tables whose inspector
 * flags are set. Each loader parses every RECORD element with XMLInStream, reads named child
 * fields into locals, copies them into a new record object and appends it. Other scripts can read
 * the lists once this Start has run.
 */
using System.Collections.Generic; 
using UnityEngine;

public class XML_DB : MonoBehaviour
{
	/// <summary>
	/// Holds one row of tlb_cars; each field comes from the child element of the same name, except
	/// fHeadPoint, which comes from HeadPoint.
	/// </summary>
	public	class			clsCars
	{
		public	int		CarID;
		public	int		Price;
		public	int		Speed;
		public	int		Acc;
		public	int		Control;
		public	float	fHeadPoint;
		public	string	PreFabName;
	}
	
	/// <summary>
	/// Holds one row of tlb_items, filled field by field from the matching child elements.
	/// </summary>
	public	class			clsItem
	{
		public	int		ItemID;
		public	string	Name;
		public	int		Price;
		public	int		Quantity;
	}
	/// <summary>
	/// Holds one row of tlb_scenes; the string fields keep the raw text from the XML and are not
	/// parsed here.
	/// </summary>
	public	class			clsScene
	{
		public	int		SceneID;
		public	int		Price;	
		public	string	NPC_Car;		// 無法加入路線的車輛 XX_Car / 1:24號車 / 2:Police / 3:Big Tank 4:Big Slug 5:Mutalisk 6:Bat 7:Goliath
		public	string	Car_LineID;     // 可加入路線的車輛 XX_Car / 1:24號車 / 2:Police / 3:Big Tank 4:Big Slug 5:Mutalisk 6:Bat 7:Goliath
		public	string	PrizeType0;		// 獎勵指定結果
		public	string	PrizeType1;		// 獎勵指定結果 
		public	string	PrizeType2;		// 獎勵指定結果
		public	string	PosMapName;		// 小地圖的mini_xx
		public	float	PosMapSize;		// 小地圖大小
	}


	/// <summary>
	/// These lists are static, so every XML_DB instance shares them. Each instance's Start replaces
	/// them with new empty lists and drops any earlier data.
	/// </summary>
	public 	static	List<clsCars>		g_lis_Car;
	public 	static	List<clsItem>		g_lis_Item;
	public 	static	List<clsScene>		g_lis_Scene;

	/// <summary>
	/// These flags choose which tables Start loads; a false flag leaves that list empty rather than
	/// null.
	/// </summary>
	public	bool	g_bLoad_Car		= false;
	public	bool	g_bLoad_Item	= false;
	public	bool	g_bLoad_Scene	= false;

	void XML_LOAD_Car_T2()
	{
		// If the asset is missing, Resources.Load returns null and the next line throws, which
		// stops Start and leaves any later tables unloaded.
		TextAsset asset = (TextAsset) Resources.Load("xml/tlb_cars", typeof(TextAsset));		
		string xmlStr = asset.ToString();
		XMLInStream inStream = new XMLInStream(xmlStr);

		// List calls the lambda once per RECORD element, and each call appends one car in document
		// order.
		inStream.List("RECORD", entryStream => 
		{
			int	A_ID, A_CarID, A_Price, A_Speed, A_Acc, A_Control;
			float A_HeadPoint;
			string	A_PreFabName;

			// The ID field is read into A_ID but never stored in the record.
			entryStream.Content("ID",		 out A_ID);
			entryStream.Content("CarID",	 out A_CarID);
			entryStream.Content("Price",	 out A_Price);
			entryStream.Content("Speed",	 out A_Speed);
			entryStream.Content("Acc",		 out A_Acc);
			entryStream.Content("Control",	 out A_Control);
			entryStream.Content("HeadPoint", out A_HeadPoint);
			entryStream.Content("PreFabName",out A_PreFabName);

			clsCars		scr_Car = new clsCars();

			scr_Car.CarID		= A_CarID;
			scr_Car.Price		= A_Price;
			scr_Car.Speed		= A_Speed;
			scr_Car.Acc			= A_Acc;
			scr_Car.Control		= A_Control;
			scr_Car.fHeadPoint	= A_HeadPoint;
			scr_Car.PreFabName	= A_PreFabName;

			g_lis_Car.Add(scr_Car);
		}
		);				
	}

	void XML_LOAD_Item_T2()
	{
		TextAsset asset = (TextAsset) Resources.Load("xml/tlb_items", typeof(TextAsset));		
		string xmlStr = asset.ToString();
		XMLInStream inStream = new XMLInStream(xmlStr);
		
		// This is the same per-RECORD pattern as the car loader, appending one item per element;
		// ID is again read but not kept.
		inStream.List("RECORD", entryStream => 
		                {
			int		A_ID, A_ItemID, A_Price, A_Quantity;
			string 	A_Name;
			
			entryStream.Content("ID",		out A_ID);
			entryStream.Content("ItemID",	out A_ItemID);
			entryStream.Content("Name",		out A_Name);
			entryStream.Content("Price",	out A_Price);
			entryStream.Content("Quantity",	out A_Quantity);
			
			clsItem		scr_Item = new clsItem();
			
			scr_Item.ItemID		= A_ItemID;
			scr_Item.Name		= A_Name;
			scr_Item.Price		= A_Price;
			scr_Item.Quantity	= A_Quantity;

			g_lis_Item.Add(scr_Item);
		}
		                );				
	}


	void XML_LOAD_Scene_T2()
	{
		TextAsset asset = (TextAsset) Resources.Load("xml/tlb_scenes", typeof(TextAsset));		
		string xmlStr = asset.ToString();
		XMLInStream inStream = new XMLInStream(xmlStr);
		
		// This is the same pattern again for scenes; PosMapSize is read as a float, while every
		// other non-ID field besides SceneID and Price is kept as a string.
		inStream.List("RECORD", entryStream => 
		              {
			int		A_ID, A_SceneID, A_Price;
			string 	A_NPC_Car, A_Car_LineID, A_PrizeType0, A_PrizeType1, A_PrizeType2, A_PosMapName;
			float	A_PosMapSize;

			entryStream.Content("ID",			out A_ID);
			entryStream.Content("SceneID",		out A_SceneID);
			entryStream.Content("Price",		out A_Price);
			entryStream.Content("NPC_Car",		out A_NPC_Car);
			entryStream.Content("Car_LineID",	out A_Car_LineID);
			entryStream.Content("PrizeType0",	out A_PrizeType0);
			entryStream.Content("PrizeType1",	out A_PrizeType1);
			entryStream.Content("PrizeType2",	out A_PrizeType2);
			entryStream.Content("PosMapName",	out A_PosMapName);
			entryStream.Content("PosMapSize",	out A_PosMapSize);
			
			clsScene		scr_Scene = new clsScene();
			
			scr_Scene.SceneID		= A_SceneID;
			scr_Scene.Price			= A_Price;
			scr_Scene.NPC_Car		= A_NPC_Car;
			scr_Scene.Car_LineID	= A_Car_LineID;
			scr_Scene.PrizeType0	= A_PrizeType0;
			scr_Scene.PrizeType1	= A_PrizeType1;
			scr_Scene.PrizeType2	= A_PrizeType2;
			scr_Scene.PosMapName	= A_PosMapName;
			scr_Scene.PosMapSize	= A_PosMapSize;
			
			g_lis_Scene.Add(scr_Scene);
		}
		                  );				
	}

	void Start () 
	{
		// The lists must exist before any loader runs, because each lambda calls Add on them.
		g_lis_Car = new List<clsCars>();
		g_lis_Item = new List<clsItem>();
		g_lis_Scene = new List<clsScene>();

		// Tables load in a fixed order: cars, then items, then scenes.
		if(g_bLoad_Car == true)
		{
			XML_LOAD_Car_T2();
		}

		if(g_bLoad_Item == true)
		{
			XML_LOAD_Item_T2();
		}

		if(g_bLoad_Scene == true)
		{
			XML_LOAD_Scene_T2();
		}

	}
	
	// Update is called once per frame
	void Update () {	
	}
}
