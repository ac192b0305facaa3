/*
 * Pooled pickup that heals 20 HP to whichever unit enters its trigger, ally or enemy, then plays a
 * sound and removes itself. Create picks one of two sprites at random.
 */
using UnityEngine;

public class Item : Token {

	static public TokenMgr<Item> Manager = null;

	static public Item Create(float posX, float posY) {
		Item item = Manager.Launch(posX, posY);

		// Range(0, 2) returns 0 or 1, which gives a 50/50 choice.
		if (Random.Range (0, 2) == 0) {
			item.SetSprite (Bitmap.GetSprite ("foods_1"));
		} else {
			item.SetSprite (Bitmap.GetSprite ("foods_23"));
		}

		return item;
	}

	/// <summary>
	/// アイテム拾得時の動作
	/// </summary>
	void OnTriggerEnter2D(Collider2D other) {
		Unit unit = other.GetComponent<Unit> ();

		if (unit != null) {
			PickUp (unit);
		}
	}

	public void PickUp(Unit unit) {
		if (unit.Party == Unit.uParty.Ally) {
			Message.Exec ("お腹が20ポイント回復した。", 1f);
			unit.RecoverHP (20);
		} else {
			Message.Exec (unit.NickName + "にアイテムを拾われてしまった！", 1f);
			unit.RecoverHP (20);
		}
		Sound.PlaySE ("cursor04");
		Remove ();
	}

	
}
