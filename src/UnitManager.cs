/*
 * Keeps a static list of every registered unit, plus a lazily built singleton that loads unit
 * prefabs and owns two persistent folder objects for allies and enemies. Units add themselves
 * through AddUnitList from Unit.Start. The name-based static helpers act on the first list entry
 * whose name matches, and Create turns a prefab name into a scene unit with full HP.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitManager {

	public static UnitManager singleton = null;
	public static List<Unit> unitList = new List<Unit>();
    
    public static UnitManager GetInstance()
    {
        // The first call to any static helper builds the instance, which loads the prefabs and
        // creates the folders.
        return singleton ?? (singleton = new UnitManager());
    }
	
	Dictionary<string, Unit> unitPrefabs = new Dictionary<string, Unit>();
	UnitManager()
	{
		_LoadPrefabWithFolders();

		allyFolder = new GameObject("Ally Units");
		// The folders survive scene loads, so units parented under them persist too.
		GameObject.DontDestroyOnLoad(allyFolder);
		enemyFolder = new GameObject("Enemy Units");
		GameObject.DontDestroyOnLoad(enemyFolder);
	}

	void _LoadPrefabWithFolders() { 
		Debug.Log("ユニット用のプレファブをロードします");
		string dirpath = "Prefabs/Unit";
		Unit[] prefab_objs = Resources.LoadAll<Unit>(dirpath);
		foreach (Unit o in prefab_objs)
		{
			// Prefabs are keyed by object name, and a later duplicate replaces the earlier one.
			if (unitPrefabs.ContainsKey(o.name))
			{
				unitPrefabs.Remove(o.name);
			}
			unitPrefabs.Add(o.name, o);
		}
	}

	public static void AddUnitList(Unit unit) { GetInstance()._AddUnitList(unit); }
	void _AddUnitList(Unit unit)
	{
		unitList.Add(unit);
		if (unit.Party == Unit.uParty.Ally)
		{
			// worldPositionStays false keeps local coordinates; the folders sit at the origin, so
			// the unit stays in place.
			unit.transform.SetParent(allyFolder.transform, false);
		}
		else
		{
			unit.transform.SetParent(enemyFolder.transform, false);
		}
	}

	public static Unit Create(Unit.uParty party, string name, float px, float py) { return GetInstance()._Create(party, name, px, py); }
	Unit _Create(Unit.uParty party, string name, float px, float py) { 
		// name must be a loaded prefab key, since the dictionary indexer throws on a missing one.
		Unit unit = GameObject.Instantiate(unitPrefabs[name], new Vector2(px, py), Quaternion.identity);
		unit.Party = party;
		unit.HP = unit.MaxHP;
		// Cuts the "(Clone)" suffix Unity adds so that name lookups match, e.g. "Knight(Clone)"
		// becomes "Knight".
		int index = unit.gameObject.name.IndexOf("(");
		unit.name = unit.name.Substring(0, index);
		return unit;
	}

	public static void Lauuch(string name, float px, float py) { GetInstance()._Launch(name, px, py); }
	void _Launch(string name, float px, float py)
	{
		// Only the first unit with a matching name is launched.
		foreach (var u in unitList) {
			if ( u.name != name) { continue; }
			u.Launch(px, py);
			return;
		} 	
	}

	public static void Move(string name, float px, float py, bool anime = true) { GetInstance()._Move(name, px, py, anime); }
	void _Move(string name, float px, float py, bool anime = true)
	{
		foreach (var u in unitList)
		{
			if (u.name != name) continue;
            u.Move(px, py, anime);
			return;
		}
	}
    
	public static void Escape(string name) { GetInstance()._Escape(name); }
	void _Escape(string name)
	{
		foreach (var u in unitList)
		{
			if (u.name != name) continue;
            u.Escape();
			return;
		}
	}

	public static void Remove(string name) { GetInstance()._Remove(name); }
	void _Remove(string name)
	{
		Unit t = null;
		// The match is found first and removed after the loop, because a List cannot change while
		// foreach enumerates it.
		foreach (var u in unitList)
		{
			if (u.name != name) continue;
            t = u;
			break;
		}
		if (t != null)
		{
			unitList.Remove(t);
			GameObject.Destroy(t.gameObject);
		}
	}

	public static void EscapeAll(Unit.uParty party) { GetInstance()._EscapeAll(party); }
	void _EscapeAll(Unit.uParty party)
	{
		// Escaped units stay in the list and can be launched again.
		foreach (var u in unitList)
		{
			if (u.Party == party) {
                u.Escape();
			}
		}
	}

	public static void RemoveAll(Unit.uParty party) { GetInstance()._RemoveAll(party); }
	void _RemoveAll(Unit.uParty party)
	{
		// Matches are collected first so the list is not changed during enumeration.
		List<Unit> rem = new List<Unit>();
		foreach (var u in unitList)
		{
			if (u.Party == party)
			{
				rem.Add(u);
			}
		}
		foreach (var u in rem)
		{
			Debug.Log(u + "を 削除しました。");
			GameObject.Destroy(u.gameObject);
			unitList.Remove(u);
		}
	}

	public static int CountActive(Unit.uParty party) { return GetInstance()._CountActive(party); }
	int _CountActive(Unit.uParty party)
	{ 
		int count = 0; 
		foreach (var u in unitList) {
			// Only units whose isAlive holds are counted.
			if (u.Party == party && u.isAlive) {
				count++;
			}
		}
		return count;
	}

	GameObject allyFolder;
	GameObject enemyFolder;
}
