/*
 * Keeps a fixed pool of 512 tile objects under a root that survives scene loads, plus a static
 * table of terrain records read from a text resource. The singleton is built lazily on first use,
 * which creates the pool and loads the table. Create takes the first inactive tile, sets its
 * sprite, layer, ID and position, and activates it. ClearAll deactivates the tiles. The lookup
 * methods find the tile at a point with a zero-length line cast over the two terrain layers.
 */
using UnityEngine;
using System.Collections.Generic;

public class Terrain2D {
	static private Terrain2D singleton = null;

	/// <summary>
	/// Tiles whose type is "×" go on layer 31 and all others on layer 30, so physics layers can
	/// separate the two kinds.
	/// </summary>
	private const int TERRAIN_LAYER = 30;
	private const int BLOCK_TERRAIN_LAYER = 31;
	/// <summary>
	/// The pool size is fixed. If every tile is in use, _GetSpriteNum returns -1 and Create places nothing.
	/// </summary>
	private const int MAX_TILE_NUM = 512;
	private List <Tile> TileList = new List<Tile>();
	public static Dictionary <int, _Data> TerrainData = new Dictionary<int, _Data>();

	/// <summary>
	/// インスタンスを取得する
	/// </summary>
	public static Terrain2D GetInstance() {
		return singleton == null ? singleton = new Terrain2D() : singleton;
	}

	private Terrain2D() {
		GameObject root = new GameObject("Map Tiles");
		
		// The root survives scene loads, so the pooled tiles are built only once.
		Object.DontDestroyOnLoad(root);

		for (int i = 0; i < MAX_TILE_NUM; i++) {
			GameObject sp = new GameObject("Tile" + i);
			
			sp.transform.SetParent(root.transform, false);
			sp.layer = TERRAIN_LAYER;
			
			SpriteRenderer rend = sp.AddComponent<SpriteRenderer>();
			rend.sortingLayerName = "Floor1";
			
			BoxCollider2D coll = sp.AddComponent<BoxCollider2D>();
			// The collider is a trigger slightly smaller than a cell, so a lookup at one cell's
			// point does not reach a neighbour's collider.
			coll.size = new Vector2(0.9f, 0.9f);
			coll.isTrigger = true;
			Tile t = sp.AddComponent<Tile>();
			
			sp.SetActive(false);
			TileList.Add(t);
		}
		_LoadData();
	}

	//--------------------------------------------------------------------
	// 地形クラスのデータベースを開く
	//--------------------------------------------------------------------
	void _LoadData() {
		TextAsset txt = Resources.Load<TextAsset>("Data/terrain");	//TextAsset文字列を扱い、拡張子が.txtの時のみ認識

		//読めない場合
		if (txt == null) {
			Debug.Log("terrain.txtは見つからなかったので読みませんでした。");
			return;
		}

		//リストで読み込んだものをしまう
		string[] text = txt.text.Split (new char[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);

		for(int i=0 ; i< text.Length ; i++) {
			string str = text [i];

			//空白もしくはコメント
			if(str == "" || str.StartsWith("//") || str.StartsWith("#")) continue;
			//ID
			int id = int.Parse (str.Trim());

			i++;
			str = text [i];
			string[] elem = str.Split (',');
			string name = elem [0].Trim ();
			string chip = elem [1].Trim ();

			i++;
			str = text [i];
			elem = str.Split (',');
			string type = elem [0].Trim ();
			int cost = int.Parse (elem [1].Trim ());
			int def = int.Parse (elem [2].Trim ());
			int agi = int.Parse (elem [3].Trim ());

			// A repeated ID replaces the earlier record.
			if (TerrainData.ContainsKey (id)) {
				TerrainData.Remove (id);
			}
			TerrainData.Add (id, new _Data(id, name, chip, type, cost, def, agi));
		}

		Resources.UnloadAsset (txt);
	}

	public static Terrain2D InstanceThis() {
		return GetInstance();
	}

	int _GetSpriteNum() {
		int i = -1;
		// Linear scan for the first inactive tile; -1 means all 512 are in use, while each 12×8
		// floor takes 140.
		for(int r=0; r<MAX_TILE_NUM ; ++r) {
			if(TileList[r].gameObject.activeInHierarchy == false) {
				i = r;
				break;
			}
		}
		
		if(i == -1){
			Debug.LogError("スプライトが足りないよ！ 最大数が少ないんじゃないの？");
		}
		
		return i;
	}
	
//--------------------------------------------------------------------
// 地形チップの配置文
//--------------------------------------------------------------------
	static public void Create(int id, string chip, float px, float py, int layer = 1) {
		GetInstance()._Create(id, chip, px, py, layer);
	}

	void _Create(int id, string chip, float px, float py, int layer = 1) {

		int i = _GetSpriteNum(); //空いているスプライトを探す
		if (i < 0) { return; }
		
		Sprite sp = Bitmap.GetSprite (chip);//どれを使うか

		#region マップチップ衝突判定
		//配置先の地面を残す
		Tile t = _GetTile (px, py);
		if (t != null) {
			t.GetBoxCollider.enabled = false;
		}
		#endregion 

		//衝突判定が有効か否かをタイプによって変える
		if (TerrainData[id].Type == "×") {
			TileList [i].gameObject.layer = BLOCK_TERRAIN_LAYER;
		} else {
			TileList [i].gameObject.layer = TERRAIN_LAYER;
		}
		
		TileList [i].SpriteImage = sp;
		TileList [i].SortingLayerName = "Floor" + layer;
		TileList [i].ID = id;
		TileList [i].gameObject.name = TerrainData [id].Name + " (" + px + "," + py + ")";
		TileList [i].gameObject.transform.localPosition = (new Vector2 (px, py));
		TileList [i].GetBoxCollider.enabled = true;
		TileList [i].SetActive(true);
	}
	
	/// <summary>
	/// 外部から呼ばれるクリア
	/// </summary>
	static public void ClearAll() {
		GetInstance()._ClearAll();
	}

	void _ClearAll() {
		// Only active tiles are reset; a collider left disabled is turned on again by _Create when
		// its tile is reused.
		for (int i = 0; i < MAX_TILE_NUM; ++i) {
			if (TileList [i].gameObject.activeInHierarchy) {
				TileList[i].gameObject.SetActive(false);
				TileList [i].gameObject.name = "Tile" + i;
			}
		}
	}

	public static Tile GetTile(float px, float py) {
		return GetInstance()._GetTile (px, py);
	}
	
	Tile _GetTile(float px, float py) {
		// Bits 30 and 31 are set, so the cast sees both terrain layers and nothing else.
		int layermask = (1 << TERRAIN_LAYER | 1 << BLOCK_TERRAIN_LAYER); //マスク対象にするタグ
		Vector2 vector = new Vector2(px, py);

		// A line cast from a point to itself acts as a point query; with no collider there, the
		// hit's transform is null.
		RaycastHit2D hit = Physics2D.Linecast(vector, vector, layermask);
		
		if (hit.transform == null) {return null;}

		return hit.transform.gameObject.GetComponent<Tile>();
	}

	public static string GetTileName(float px, float py) {
		return GetInstance()._GetTileName (px, py);
	}
	
	//地形の名前を対応させる
	string _GetTileName(float px, float py) {
		int layermask = (1 << TERRAIN_LAYER | 1 << BLOCK_TERRAIN_LAYER);

		Vector2 vector = new Vector2(px, py);
		RaycastHit2D hit = Physics2D.Linecast(vector, vector, layermask);
	
		if (hit.transform == null) {return null;}
	
		return hit.transform.gameObject.GetComponent<Tile>().Name;
	}

	public static string GetTileType(float px, float py) {
		return GetInstance()._GetTileType (px, py);
	}
	
	//地形の属性を対応させる
	string _GetTileType(float px, float py) {
		int layermask = (1 << TERRAIN_LAYER | 1 << BLOCK_TERRAIN_LAYER);

		Vector2 vector = new Vector2(px, py);
		RaycastHit2D hit = Physics2D.Linecast(vector, vector, layermask);
		
		if (hit.transform == null) {return null;}
		
		return hit.transform.gameObject.GetComponent<Tile>().Type;
	}

	/// <summary>
	/// Read-only record of one terrain entry; its fields are set only by the constructor.
	/// </summary>
	public class _Data{
		private int _id;				//種類
		private string _name;				//名前
		private string _chip;				//タイルチップの名前
		private string _type;				//属性
		private int _cost;				//コスト
		private int _def;				//DEF
		private int _agi;				//AGI

		public _Data (int id, string name, string chip, string type, int cost=1, int def=0, int agi=0)
		{
			_id = id;
			_name = name;
			_chip = chip;
			_type = type;
			_cost = cost;
			_def = def;
			_agi = agi;
		}
		
		public int ID {
			get {return _id;}
		}
		public string Name{
			get{return _name;}
		}
		
		public string Chip {
			get {return _chip;}
		}
		
		public string Type{
			get{return _type;}
		}
		
		public int Cost{
			get{return _cost;}
		}
		
		public int DEF{
			get{return _def;}
		}
		public int AGI{
			get{return _agi;}
		}
	}
}
