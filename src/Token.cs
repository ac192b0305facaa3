using UnityEngine;

/// <summary>
/// スプライトとコライダーを持つオブジェクトの基本クラス (Unit, Tile, Wall, Item, ExitStep, StarParticle, Effect)
/// </summary>
public class Token : MonoBehaviour {

	/// <summary>
	/// 毎フレームこの速度 (1秒あたり) で移動する
	/// </summary>
	public Vector2 Velocity;

	SpriteRenderer Renderer {
		get { return GetComponent<SpriteRenderer> (); }
	}

	public Sprite SpriteImage {
		get { return Renderer.sprite; }
		set { Renderer.sprite = value; }
	}

	public void SetSprite(Sprite sprite) {
		SpriteImage = sprite;
	}

	public string SortingLayerName {
		get { return Renderer.sortingLayerName; }
		set { Renderer.sortingLayerName = value; }
	}

	public BoxCollider2D GetBoxCollider {
		get { return GetComponent<BoxCollider2D> (); }
	}

	public bool BoxColliderEnabled {
		get { return GetBoxCollider.enabled; }
		set { GetBoxCollider.enabled = value; }
	}

	public void SetActive(bool active) {
		gameObject.SetActive (active);
	}

	/// <summary>
	/// プールに戻す (非アクティブにするだけ)
	/// </summary>
	public void Remove() {
		SetActive (false);
	}

	public float X {
		get { return transform.position.x; }
		set { transform.position = new Vector2 (value, Y); }
	}

	public float Y {
		get { return transform.position.y; }
		set { transform.position = new Vector2 (X, value); }
	}

	/// <summary>
	/// 拡大率 (縦横同じ)
	/// </summary>
	public float Scale {
		get { return transform.localScale.x; }
		set { transform.localScale = new Vector3 (value, value, 1); }
	}

	/// <summary>
	/// 横の拡大率 (-1で左右反転)
	/// </summary>
	public float ScaleX {
		get { return transform.localScale.x; }
		set { transform.localScale = new Vector3 (value, transform.localScale.y, 1); }
	}

	public void Rotate(float degrees) {
		transform.Rotate (0, 0, degrees);
	}

	public float Alpha {
		get { return Renderer.color.a; }
		set {
			Color c = Renderer.color;
			c.a = value;
			Renderer.color = c;
		}
	}

	// Update は派生クラス (StarParticle) が隠すので、移動は LateUpdate で行う
	void LateUpdate() {
		transform.position += (Vector3)(Velocity * Time.deltaTime);
	}
}
