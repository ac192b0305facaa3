using UnityEngine;

public class Util {

	/// <summary>
	/// path の画像を取得する。multispr を指定すると path にあるスプライトの中からその名前のものを返す
	/// </summary>
	public static Sprite GetSprite(string path, string multispr = "") {
		if (string.IsNullOrEmpty (multispr)) {
			return Resources.Load<Sprite> (path);
		}
		foreach (Sprite sprite in Resources.LoadAll<Sprite> (path)) {
			if (sprite.name == multispr) {
				return sprite;
			}
		}
		return null;
	}

	/// <summary>
	/// from から to への角度 (度)
	/// </summary>
	public static float GetAim(GameObject from, GameObject to) {
		Vector3 d = to.transform.position - from.transform.position;
		return Mathf.Atan2 (d.y, d.x) * Mathf.Rad2Deg;
	}

	public static float Cos(float degrees) {
		return Mathf.Cos (degrees * Mathf.Deg2Rad);
	}

	public static float Sin(float degrees) {
		return Mathf.Sin (degrees * Mathf.Deg2Rad);
	}
}
