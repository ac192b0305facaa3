/*
 * Terrain tile component whose properties read its record from Terrain2D.TerrainData by ID. When
 * the ID has no entry, they return fixed defaults: "-", "陸", cost 1, and DEF and AGI 0.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(SpriteRenderer))]

public class Tile : Token {

	/// <summary>
	/// Range bounds only the Inspector slider; Terrain2D._Create assigns any id directly.
	/// </summary>
	[SerializeField]
	[Range(0,4)]
	public int ID;					//地パネルの番号

	public string na{				//地パネルの番号_地パネルの名前
		get{
			// Returns the name text before the first underscore; with no underscore, IndexOf gives
			// -1 and Substring throws.
			int idx = this.gameObject.name.IndexOf("_");

			return this.name.Substring(0, idx);
		}
	}

	public string Name{
		get{
			if(!Terrain2D.TerrainData.ContainsKey(ID)){
				return "-";}
			return Terrain2D.TerrainData[ID].Name;}
	}

	public string Type{				//属性
		get{
			if(!Terrain2D.TerrainData.ContainsKey(ID)){
				return "陸";}
			return Terrain2D.TerrainData[ID].Type;
		}
	}
	
	public string Chip{
		get{
			if(!Terrain2D.TerrainData.ContainsKey(ID)){
				return "-";}
			return Terrain2D.TerrainData[ID].Chip;}
	}
	
	public int Cost{
		get{
			if(!Terrain2D.TerrainData.ContainsKey(ID)){
				return 1;}
			return Terrain2D.TerrainData[ID].Cost;
		}
	}
	
	public int DEF{
		get{
			if(!Terrain2D.TerrainData.ContainsKey(ID)){
				return 0;}
			return Terrain2D.TerrainData[ID].DEF;
		}
	}
	public int AGI{
		get{
			if(!Terrain2D.TerrainData.ContainsKey(ID)){
				return 0;}
			return Terrain2D.TerrainData[ID].AGI;
		}
	}
}
