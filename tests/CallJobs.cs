using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The public calls that the game itself doesn't make, made as another part of the game would.
public class CallJobs {
	/// <summary>
	/// Also gives null when the object still holds a plain Transform, since
	/// GetComponent&lt;RectTransform&gt; matches only a RectTransform component.
	/// </summary>
	static RectTransform Slot(string name) {
		GameObject go = GameObject.Find (name);
		return go == null ? null : go.GetComponent<RectTransform> ();
	}

	[Fact]
	public void Picture_paints_changes_layers_moves_shakes_and_clears() {
		Play.Start ("Main");
		Play.WithData ("\r\n\r\n", () => Picture.Paint ("Cat_img", "img_animal", 54, 98));
		RectTransform cat = Slot ("Cat_img");
		Assert.Equal ("img_animal", cat.GetComponent<Image> ().sprite.name);
		// With no size passed, the slot gets 64 by 48 rather than the RectTransform default of 100
		// by 100.
		Assert.Equal (new Vector2 (64, 48), cat.sizeDelta);
		Assert.Equal (new Vector2 (54, 98), (Vector2)cat.localPosition);
		Picture.Change ("Cat_img", "star");
		Assert.Equal ("star", cat.GetComponent<Image> ().sprite.name);

		Picture.Clear ("Cat_img");
		Assert.Null (Slot ("Cat_img"));
		// The old cat reference is checked after this repaint, so Clear leaves the object to be
		// reused: Slot no longer finds it, yet the same RectTransform takes the new size.
		Picture.Paint ("Cat_img", "img_animal", 0, 0, 10, 20, 0);
		Assert.Equal (new Vector2 (10, 20), cat.sizeDelta);
		Assert.Equal (0, cat.GetSiblingIndex ());
		Picture.MoveLayerLast ("Cat_img");
		// Index 9 as the last sibling means the slot's parent holds ten children.
		Assert.Equal (9, cat.GetSiblingIndex ());
		Picture.MoveLayerFirst ("Cat_img");
		Assert.Equal (0, cat.GetSiblingIndex ());
		Picture.MoveLayer ("Cat_img", 4);
		Assert.Equal (4, cat.GetSiblingIndex ());

		Picture.Move1 ("Cat_img", 10, 10);
		Picture.Move ("Cat_img", 70, 40, 0.6f);
		Host.Run (0.3f);
		// Halfway through the 0.6-second move from x = 10 to 70, x should be near 10 + 60 × 0.5 =
		// 40; the range allows for Host.Run rounding the time to whole frames.
		Assert.InRange (cat.localPosition.x, 35f, 45f);
		Picture.Move1 ("Cat_img", 30, 20);
		Host.Idle ();
		// Move1 issued while the move is still running ends at (30, 20) after Idle, so the later
		// call wins.
		Assert.Equal (new Vector2 (30, 20), (Vector2)cat.localPosition);
		Picture.Shake ("Cat_img", 0.5f);
		Host.Step ();
		// While shaking, the size grows by a tenth: 10 × 1.1 = 11 and 20 × 1.1 = 22.
		Assert.Equal (new Vector2 (11, 22), cat.sizeDelta);
		Assert.NotEqual (new Vector2 (30, 20), (Vector2)cat.localPosition);
		// This second Shake starts from shaken values, yet it still ends at (30, 20) with a size
		// of 10 by 20, so the resting place and size are what it restores.
		Picture.Shake ("Cat_img", 0.5f);
		Host.Idle ();
		Assert.Equal (new Vector2 (30, 20), (Vector2)cat.localPosition);
		Assert.Equal (new Vector2 (10, 20), cat.sizeDelta);
		Picture.ClearAll ();
		Assert.Null (Slot ("Cat_img"));
	}

	[Fact]
	public void Screen_hides_shows_and_fades_in_black_and_white() {
		Play.Start ("Credit");
		Screen.Hide (1, 0, 0, 0.5f);
		Assert.True (Play.Fade ().enabled);
		Assert.Equal (new Color (1, 0, 0, 0.5f), Play.Fade ().color);
		Screen.Show ();
		Assert.False (Play.Fade ().enabled);

		Screen.FadeOut (1);
		Host.Run (0.5f);
		// The third argument is the number of decimal places, so halfway through a one-second fade
		// the alpha must round to 0.5 at one place.
		Assert.Equal (0.5f, Play.Fade ().color.a, 1);
		Host.Idle ();
		Assert.Equal (new Color (0, 0, 0, 1), Play.Fade ().color);
		Assert.True (Play.Fade ().enabled);
		Screen.FadeIn (1);
		Host.Run (0.5f);
		Assert.Equal (0.5f, Play.Fade ().color.a, 1);
		Host.Idle ();
		Assert.False (Play.Fade ().enabled);

		Screen.WhiteOut (1);
		Host.Idle ();
		Assert.Equal (new Color (1, 1, 1, 1), Play.Fade ().color);
		Screen.WhiteIn (1);
		Host.Run (0.5f);
		// Halfway through WhiteIn the red channel is still 1, so only alpha changes while the
		// white fades.
		Assert.Equal (1f, Play.Fade ().color.r);
		Host.Idle ();
		Assert.False (Play.Fade ().enabled);
	}

	[Fact]
	public void Ask_stacks_a_button_per_option_and_a_click_sets_SELECT() {
		Play.Game ();
		Ask.Exec (new[] { "", "たたかう", "にげる", "ようすをみる", "" });
		RectTransform[] shown = new[] { "1", "2", "3" }.Select (Slot).ToArray ();
		// Buttons 1 to 3 carry the entries after the first and sit 50 apart, going down from y =
		// 100; the trailing empty string makes no button 4.
		Assert.Equal (new[] { 100f, 50f, 0f }, shown.Select (b => b.localPosition.y));
		Assert.Equal ("にげる", shown [1].Find ("Text").GetComponent<Text> ().text);
		Assert.Null (Slot ("4"));
		Host.Click ("2");
		Host.Step ();
		// One frame after the click, the chosen button is wider than 100. After Idle it is back to
		// 100 by 100, SELECT holds its 1-based number, and all the buttons are gone.
		Assert.True (shown [1].sizeDelta.x > 100);
		Host.Idle ();
		Assert.Equal (2, SRF.SELECT);
		Assert.Null (Slot ("1"));
		Assert.Equal (new Vector2 (100, 100), shown [1].sizeDelta);

		Ask.Confirm (new[] { "", "セーブしますか？", "はい", "いいえ" });
		Assert.Equal ("セーブしますか？", Play.Text ("ConfirmText"));
		Assert.True (Ask.singleton.enabled);
		Host.Click ("Yes");
		// Yes sets SELECT to 1 and removes the window within the click itself, before any frame
		// runs; Ask stays enabled until frames are stepped.
		Assert.Equal (1, SRF.SELECT);
		Assert.Null (GameObject.Find ("ConfirmWindow"));
		Host.Idle ();
		Assert.False (Ask.singleton.enabled);
		Ask.Confirm (new[] { "", "やめますか？", "はい", "いいえ" });
		Assert.Equal ("いいえ", GameObject.Find ("No").transform.Find ("Text").GetComponent<Text> ().text);
		Host.Click ("No");
		Assert.Equal (0, SRF.SELECT);
	}

	[Fact]
	public void UnitManager_creates_moves_escapes_launches_and_removes_units_with_level_scaled_stats() {
		Play.Start ("Title");
		Unit hatter = UnitManager.Create (Unit.uParty.Enemy, "ハッター", 2, 3);
		Unit alice = UnitManager.Create (Unit.uParty.Ally, "ありす", 0, 0);
		Host.Step ();
		Assert.Equal ("ハッター", hatter.name);
		Assert.Equal (12, hatter.HP);
		Assert.Equal (new Vector2 (2, 3), Play.At (hatter));
		Assert.Equal (2, UnitManager.unitList.Count);

		UnitManager.Move ("ハッター", 3, 3);
		UnitManager.Move ("ハッター", 4, 3, false);
		Host.Idle ();
		Assert.Equal (new Vector2 (4, 3), Play.At (hatter));
		UnitManager.Escape ("ハッター");
		Assert.Equal (0, UnitManager.CountActive (Unit.uParty.Enemy));
		UnitManager.Lauuch ("ハッター", 5, 5);
		Assert.Equal (new Vector2 (5, 5), Play.At (hatter));
		Assert.Equal (1, UnitManager.CountActive (Unit.uParty.Enemy));
		UnitManager.EscapeAll (Unit.uParty.Enemy);
		Assert.False (hatter.gameObject.activeSelf);
		UnitManager.RemoveAll (Unit.uParty.Enemy);
		Assert.True (hatter == null);
		UnitManager.Remove ("ありす");
		Assert.True (alice == null);
		Assert.Empty (UnitManager.unitList);

		Unit unit = UnitManager.Create (Unit.uParty.Ally, "ありす", 0, 0);
		unit.Level = 3;
		Assert.Equal (new[] { 25, 12, 12, 12, 12, 12, 12 }, new[] { unit.MaxHP, unit.MaxMP, unit.ATK, unit.DEF, unit.TEC, unit.SPD, unit.LUC });
		unit.HP = 20;
		unit.RecoverHP (3);
		// 20 + 3 = 23. The second call would give 26, but it is capped at MaxHP 25, and MP 1 + 20
		// is likewise capped at MaxMP 12.
		Assert.Equal (23, unit.HP);
		unit.RecoverHP (3);
		Assert.Equal (25, unit.HP);
		unit.MP = 1;
		unit.RecoverMP (20);
		Assert.Equal (12, unit.MP);
		unit.HP = unit.MP = unit.Action = 0;
		unit.Condition = Unit.uCondition.Poison;
		unit.FullRecover ();
		// FullRecover refills HP and MP to their maximums, sets Action to 1 and clears the
		// condition.
		Assert.Equal (new[] { 25, 12, 1 }, new[] { unit.HP, unit.MP, unit.Action });
		Assert.Equal (Unit.uCondition.Nomal, unit.Condition);
	}

	[Fact]
	public void Terrain2D_places_tiles_from_its_data_and_answers_what_lies_at_a_point() {
		Play.Start ("Title");
		Play.WithData ("\r\n\r\n", () => Terrain2D.Create (0, "plain_6", 2, 3));
		Terrain2D.Create (1, "forest_10", 4, 4);
		Tile floor = Terrain2D.GetTile (2, 3);
		Assert.Equal (new object[] { 0, "平地", "陸", "plain_6", 1, 0, 0 }, new object[] { floor.ID, floor.Name, floor.Type, floor.Chip, floor.Cost, floor.DEF, floor.AGI });
		Assert.Equal ("plain_6", floor.SpriteImage.name);
		Assert.Equal ("外壁", Terrain2D.GetTileName (4, 4));
		Assert.Equal ("×", Terrain2D.GetTileType (4, 4));
		Assert.Equal (31, Terrain2D.GetTile (4, 4).gameObject.layer);
		Assert.Null (Terrain2D.GetTileType (3, 3));

		Terrain2D.Create (1, "plain_6", 2, 3);
		// Creating a tile where one already lies replaces the type at that spot.
		Assert.Equal ("×", Terrain2D.GetTileType (2, 3));
		// The pool holds 512 tiles; one more is not placed and leaves the tile under it.
		for (int i = 3; i < 512; i++) { Terrain2D.Create (0, "plain_6", 10 + i % 30, i / 30); }
		Terrain2D.Create (0, "plain_6", 4, 4);
		Assert.Equal ("×", Terrain2D.GetTileType (4, 4));
		Terrain2D.ClearAll ();
		Assert.Null (Terrain2D.GetTile (4, 4));
		Assert.Null (Terrain2D.GetTileName (2, 3));

		floor.ID = 4;
		// Setting ID on a tile left over after ClearAll still refreshes its fields; ID 4 gives "-"
		// for name and chip.
		Assert.Equal (new object[] { "-", "陸", "-", 1, 0, 0 }, new object[] { floor.Name, floor.Type, floor.Chip, floor.Cost, floor.DEF, floor.AGI });
	}

	[Fact]
	public void Wall_DamageWall_shows_the_damage_and_hides_the_wall_at_0_HP() {
		Play.Game ();
		Wall wall = Wall.Create (3, 3);
		wall.DamageWall (1);
		Assert.Equal ("wall_broken", wall.SpriteImage.name);
		Assert.Equal (2, wall.HP);
		Assert.True (wall.gameObject.activeSelf);
		wall.DamageWall (2);
		// 2 − 2 reaches 0 HP, which hides the wall through SetActive(false) rather than destroying
		// it.
		Assert.False (wall.gameObject.activeSelf);
	}

	[Fact]
	public void StarParticle_shrinks_spins_slows_and_goes_back_to_its_pool() {
		Play.Start ("Title");
		StarParticle star = StarParticle.Create (1, 2, 90, 6);
		Host.Step (3);
		Assert.InRange (star.Scale, 0.8f, 0.9f);
		// Exactly 45 degrees after three frames is 15 degrees per frame.
		Assert.Equal (45f, star.transform.rotation.eulerAngles.z);
		Assert.InRange (star.Y, 2.35f, 2.45f);
		Assert.InRange (star.Velocity.y, 3f, 3.1f);
		Host.Step (100);
		Assert.False (star.gameObject.activeSelf);
		// Once inactive, the star is handed out again by Create, with its scale reset to 1.
		Assert.Same (star, StarParticle.Create (0, 0));
		Assert.Equal (1f, star.Scale);
		UnityEngine.SceneManagement.SceneManager.LoadScene ("Credit");
		Host.Step ();
		// Loading a scene destroys the pooled star, and the next Create still yields an active
		// one.
		Assert.True (star == null);
		Assert.True (StarParticle.Create (0, 0).gameObject.activeSelf);
	}

	[Fact]
	public void PilotData_finds_its_image_under_Bitmap_pilot() {
		PilotData alice = new PilotData ("alice", "ありす", "alice_face");
		Assert.Equal (new[] { "alice", "ありす", "Bitmap/pilot/alice_face", "alice_face" }, new[] { alice.Key, alice.Name, alice.ImagePath, alice.Spr.name });
		// The four-argument form takes its sprite name from the last argument.
		Assert.Equal ("face_1", new PilotData ("alice", "ありす", "faces", "face_1").Spr.name);
	}
}
