using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 1つのプレハブから作った Token のプール
/// </summary>
public class TokenMgr<T> where T : Token {
	private GameObject _prefab;
	private List<T> _pool = new List<T>();

	/// <summary>
	/// size 個をあらかじめ作っておく
	/// </summary>
	public TokenMgr(GameObject prefab, int size = 0) {
		_prefab = prefab;
		for (int i = 0; i < size; i++) {
			_Add ().SetActive (false);
		}
	}

	/// <summary>
	/// path は Resources/Prefabs/ からの位置 (例: "Effect/StarParticle")
	/// </summary>
	public TokenMgr(string path, int size) : this(Resources.Load<GameObject> ("Prefabs/" + path), size) {
	}

	T _Add() {
		T t = Object.Instantiate (_prefab).GetComponent<T> ();
		_pool.Add (t);
		return t;
	}

	/// <summary>
	/// 使われていないものを取り出して (なければ作って) 配置する。direction は度、speed は1秒あたり
	/// </summary>
	public T Launch(float x, float y, float direction = 0, float speed = 0) {
		// プールのオブジェクトは作られたシーンと一緒に破棄される
		_pool.RemoveAll (t => t == null);
		T token = _pool.Find (t => !t.gameObject.activeSelf) ?? _Add ();
		token.transform.localScale = _prefab.transform.localScale;
		token.X = x;
		token.Y = y;
		token.Velocity = new Vector2 (Util.Cos (direction), Util.Sin (direction)) * speed;
		token.SetActive (true);
		return token;
	}

	public void RemoveAll() {
		foreach (T t in _pool) {
			t.Remove ();
		}
	}
}
