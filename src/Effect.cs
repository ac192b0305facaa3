using UnityEngine;
using System.Collections;

/// <summary>
/// エフェクト。Resources/Bitmap/Effect/名前 のコマを順に表示し、最後のコマの後に消える
/// </summary>
public class Effect : Token {
	/// <summary>1コマの表示時間(秒)</summary>
	private const float FRAME_TIME = 0.05f;

	private Sprite[] _frames;

	/// <summary>
	/// (px, py) に name のエフェクトを出す。scale は拡大率、angle は回転(度)
	/// </summary>
	public static Effect Play(string name, float px, float py, float scale = 1, float angle = 0) {
		GameObject obj = new GameObject ("Effect " + name);
		obj.AddComponent<SpriteRenderer> ().sortingOrder = 10;	// ユニットより手前
		Effect effect = obj.AddComponent<Effect> ();
		effect._frames = Resources.LoadAll<Sprite> ("Bitmap/Effect/" + name);
		effect.X = px;
		effect.Y = py;
		effect.Scale = scale;
		effect.Rotate (angle);
		return effect;
	}

	IEnumerator Start() {
		foreach (Sprite frame in _frames) {
			SetSprite (frame);
			yield return new WaitForSeconds (FRAME_TIME);
		}
		Destroy (gameObject);
	}
}
