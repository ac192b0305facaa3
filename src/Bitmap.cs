using UnityEngine;

public class Bitmap {

	/// <summary>
	/// Resources/Bitmap にあるスプライトを名前で取得する
	/// </summary>
	public static Sprite GetSprite(string name) {
		return Resources.Load<Sprite> ("Bitmap/" + name);
	}
}
