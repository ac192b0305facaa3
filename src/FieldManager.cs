/*
 * Builds one floor's map. CreateMap lays floor tiles with a border ring and lists the interior
 * cells. It then draws and removes random cells from that list for walls, items and enemies, so no
 * two share a cell. Last, it places the exit token in a corner picked by the level's parity. Awake
 * on the first instance builds the Wall, Item and ExitStep pools, so CreateMap needs Awake to have
 * run.
 */
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class FieldManager : MonoBehaviour {
	[System.Serializable]
	public class Count {//最大数と最小数を引数に取る、

		[Range(1, 20)]
		public int minimum;
		[Range(1, 20)]
		public int maximum;

		public Count(int min, int max) {
			minimum = min;
			maximum = max;
		}
	}

	private static FieldManager singleton = null;

	public GameObject exitTile;
	public GameObject wallTile;
	public GameObject itemTile;
	
	public int mapWidth = 12;
	public int mapHeight = 8;

	public Count wallCount = new Count(8, 20);//ステージ上に存在できる壁の最小数と最大数(個)
	public Count itemCount = new Count(1, 5);
	
	private List <Vector3> gridPositions = new List<Vector3> ();//格子の位置
	private float spriteSize;

	void Awake () {
		if (singleton == null) {
			singleton = this;
			Wall.Manager = new TokenMgr<Wall> (wallTile);
			Item.Manager = new TokenMgr<Item> (itemTile);
			ExitStep.Manager = new TokenMgr<ExitStep> (exitTile, 4);
		}
	}
	//地形生成
	void _GenerateFloor() {		
		// Loops run from -1 to the map size inclusive, so the outer ring gets terrain 1 and the
		// inside gets terrain 0; a 12×8 map uses 14×10 = 140 tiles.
		for (int x = -1; x < mapWidth + 1; x++) {
			for(int y = -1; y < mapHeight + 1; y++) {
				if (x == -1 || x == mapWidth || y == -1 || y == mapHeight) {
					Terrain2D.Create (1, "plain_6", x, y, 1);
				} else {
					Terrain2D.Create (0, "plain_6", x, y, 1);
				}
			}
		}
	}
	
	//初期化
	void _InitialiseList() {
		gridPositions = new List<Vector3>();
		
		// Edge rows and columns are left out: a 12×8 map yields x 1–10 and y 1–6, which is 60
		// cells.
		for(int x = 1; x < mapWidth - 1; x++) {
			for (int y = 1; y < mapHeight - 1; y++) {
				gridPositions.Add(new Vector3(x, y , 0));
			}
		}
	}
	
	Vector3 _RandomPosition() {
		int randomIndex = Random.Range (0, gridPositions.Count);
		
		Vector3 position = gridPositions[randomIndex];//格子の位置
		
		gridPositions.RemoveAt(randomIndex);
		
		return position;
	}

	//壁をランダムに生成
	void _GenerateWall() {
		//壁の生成数
		int objectCount = Random.Range(wallCount.minimum, wallCount.maximum);
		
		// Int Random.Range excludes the maximum, so the default Count(8, 20) gives 8 to 19 walls.
		for (int i = 0; i < objectCount; i++) {
			Vector3 position = _RandomPosition();

			Wall.Create (position.x, position.y);
		}
	}

	//アイテムをランダムに生成
	void _GenerateItem() {
		int objectCount = Random.Range(itemCount.minimum, itemCount.maximum);

		for (int i = 0; i < objectCount; i++) {
			Vector3 position = _RandomPosition();
			
			Item.Create(position.x, position.y);
		}
	}

	//敵を生成
	void _GenerateEnemy(int level) {
		// The enemy count is floor(log2 level): level 1 gives 0, level 3 gives 1 and level 4 gives
		// 2.
		int enemyCount = (int)Mathf.Log (level, 2f);

		for (int i = 0; i < enemyCount; i++) {
			Vector3 position = _RandomPosition();

			if (Random.Range (0, 3) == 0) {
				UnitManager.Create (Unit.uParty.Enemy, "いたずらうさぎ", position.x, position.y);
			} else {
				UnitManager.Create (Unit.uParty.Enemy, "ハッター", position.x, position.y);
			}
		}
	}

	/// <summary>
	/// マップ生成
	/// </summary>
	static public void CreateMap(int level) {
		singleton._CreateMap (level);
	}

	void _CreateMap(int level) {
		_GenerateFloor ();
		_InitialiseList ();	//初期化
		_GenerateWall ();	//壁生成
		_GenerateItem ();	//アイテム生成
		_GenerateEnemy (level);//敵の生成

		// Odd levels put the exit at (11, 7), the far corner of a 12×8 floor; even levels put it
		// at (0, 0).
		if (level % 2 > 0) {
			ExitStep.Create(11.0f, 7.0f);
		} else {
			ExitStep.Create(0.0f, 0.0f);
		}
	}

}
