/*
 * Checks single rules beneath the play-through tests by calling game methods directly. These cover
 * unit conditions, the terrain each unit type may enter, how enemies go around walls, how a
 * floor's enemy count and exit depend on its level, when attacks are blocked or miss, and how
 * Picture places images. Most tests start from Play.Game, an empty floor 1 with the player at
 * (0,0), then add only the terrain, walls and units the rule needs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class Rules {
	[Fact]
	public void CheckCondition_lets_a_sleeper_sleep_or_wake_and_skips_every_other_slow_action() {
		Play.Game ();
		Unit unit = Play.Enemy ("ハッター", 5, 5);
		int naps = 0, wakes = 0;
		for (int i = 0; i < 20; i++) {
			unit.Condition = Unit.uCondition.Sleep;
			unit.Action = 1;
			// Over 20 tries a sleeper either stays asleep and loses its one action, or wakes and
			// keeps it. CheckCondition returns true both ways, the message tells which happened,
			// and both outcomes must occur.
			Assert.True (GameManager.singleton.CheckCondition (unit));
			bool asleep = unit.Condition == Unit.uCondition.Sleep;
			Assert.Equal (asleep ? 0 : 1, unit.Action);
			Assert.Equal (asleep ? "ハッターは眠っている……。" : "ハッターは目を覚ました！", Play.Text ("MessageText"));
			naps += asleep ? 1 : 0;
			wakes += asleep ? 0 : 1;
		}
		Assert.True (naps > 0 && wakes > 0);

		unit.Condition = Unit.uCondition.Slow;
		unit.Action = 2;
		int[] left = Enumerable.Range (0, 3).Select (i => {
			Assert.False (GameManager.singleton.CheckCondition (unit));
			return unit.Action;
		}).ToArray ();
		// A slow unit with 2 actions gets false each time, and its actions go 1, 1, 0: it loses
		// one action on every other call.
		Assert.Equal (new[] { 1, 1, 0 }, left);

		unit.Condition = Unit.uCondition.Dead;
		Assert.False (GameManager.singleton.CheckCondition (unit));
	}

	[Fact]
	public void Water_and_sky_let_through_only_the_units_that_cross_them_and_the_border_and_beyond_block() {
		Unit player = Play.Game ();
		// Tile types 2 and 3 are redefined as water and sky and laid at (1,0) and (0,1).
		// MovePlayer takes the target tile, as the final position (0,1) shows.
		Terrain2D.TerrainData [2] = new Terrain2D._Data (2, "海", "plain_6", "水");
		Terrain2D.TerrainData [3] = new Terrain2D._Data (3, "空", "plain_6", "空");
		Terrain2D.Create (2, "plain_6", 1, 0);
		Terrain2D.Create (3, "plain_6", 0, 1);
		Assert.False (player.MovePlayer (1, 0));
		Assert.False (player.MovePlayer (0, 1));
		player.TYPE = Unit.uType.Sea;
		Assert.False (player.MovePlayer (0, 1));
		// The default type enters neither tile. Sea enters only water and Sky enters sky, while
		// the border at (-1,1) and anything past it refuse every type.
		Assert.True (player.MovePlayer (1, 0));
		Host.Idle ();
		player.TYPE = Unit.uType.Sky;
		Assert.True (player.MovePlayer (0, 1));
		Host.Idle ();
		Assert.False (player.MovePlayer (-1, 1));
		Assert.False (player.MovePlayer (-2, 1));
		Assert.Equal (new Vector2 (0, 1), Play.At (player));
	}

	/// <summary>
	/// Each row gives enemy x,y, player x,y, wall pairs, then the enemy's expected tile. With the
	/// enemy at (3,4), the player at (3,1) and a wall at (3,3), the straight step is blocked, so it
	/// goes to (4,3). Walling (4,3) too sends it to (2,3).
	/// </summary>
	[Theory]
	[InlineData (3, 4, 3, 1, new float[] { 3, 3 }, 4, 3)]
	[InlineData (3, 4, 3, 1, new float[] { 3, 3, 4, 3 }, 2, 3)]
	[InlineData (5, 1, 1, 1, new float[] { 4, 1 }, 4, 2)]
	[InlineData (6, 4, 1, 2, new float[] { 5, 3 }, 5, 4)]
	[InlineData (6, 4, 1, 2, new float[] { 5, 3, 5, 4 }, 6, 3)]
	[InlineData (6, 4, 5, 1, new float[] { 5, 3 }, 6, 3)]
	[InlineData (6, 4, 5, 1, new float[] { 5, 3, 6, 3 }, 5, 4)]
	[InlineData (6, 4, 1, 2, new float[] { 5, 3, 5, 4, 6, 3 }, 6, 4)]
	public void EnemyMove_steps_toward_the_player_and_goes_around_walls(float ex, float ey, float px, float py, float[] walls, float x, float y) {
		Unit player = Play.Game ();
		player.Move (px, py, false);
		for (int i = 0; i < walls.Length; i += 2) {
			Wall.Create (walls [i], walls [i + 1]);
		}
		Unit enemy = Play.Enemy ("ハッター", ex, ey);
		enemy.EnemyMove (player);
		Host.Idle ();
		Assert.Equal (new Vector2 (x, y), Play.At (enemy));
		Assert.Equal (0, enemy.Action);
	}

	/// <summary>
	/// Enemies number the floor of log2 of the level: 1 gives 0, 2 gives 1 and 8 gives 3. Odd
	/// levels put the exit at (11,7) and even ones at (0,0).
	/// </summary>
	[Theory]
	[InlineData (1, 0, 11, 7)]
	[InlineData (2, 1, 0, 0)]
	[InlineData (8, 3, 0, 0)]
	public void A_floor_has_log2_level_enemies_and_its_exit_in_the_corner_of_its_parity(int level, int enemies, float x, float y) {
		Play.Game (false);
		// The floor that Play.Game built is cleared first so only the map for the given level is
		// counted.
		Terrain2D.ClearAll ();
		Wall.Manager.RemoveAll ();
		Item.Manager.RemoveAll ();
		ExitStep.Manager.RemoveAll ();
		FieldManager.CreateMap (level);
		Host.Step ();
		Assert.Equal (enemies, UnitManager.CountActive (Unit.uParty.Enemy));
		Assert.Equal (new Vector2 (x, y), Play.At (Object.FindObjectOfType<ExitStep> ()));
	}

	[Fact]
	public void Attacks_stop_at_the_first_blocker_in_line_and_miss_1_in_16() {
		Unit player = Play.Game ();
		Unit enemy = Play.Enemy ("ハッター", 4, 4);
		// The wall at (2,2) lies on the diagonal from (0,0) to (4,4), so the attack stops there
		// and the enemy stays at 12 HP.
		Wall.Create (2, 2);
		player.Attack (enemy);
		Host.Idle ();
		Assert.Equal (12, enemy.HP);

		Wall.Manager.RemoveAll ();
		int seed = 0;
		// The loop finds the first seed for which System.Random draws 0 from 0 to 15. The test
		// counts on Random.InitState giving the same draw, so the next attack is the 1-in-16 miss.
		while (new System.Random (seed).Next (0, 16) != 0) {
			seed++;
		}
		Random.InitState (seed);
		player.Attack (enemy);
		Host.Idle ();
		Assert.Equal (12, enemy.HP);
		Assert.Equal ("からぶりー", Play.Text ("MessageText"));
		Assert.Contains ("miss", Host.Sounds);
		player.Attack (enemy);
		Host.Idle ();
		// The attack after the miss hits for 10, taking 12 to 2.
		Assert.Equal (2, enemy.HP);
	}

	[Fact]
	public void Picture_draws_nothing_for_a_name_that_Data_image_lacks_or_past_its_ten_slots() {
		Play.Start ("Main");
		Picture.Paint ("Dog_img", "img_animal");
		Assert.Null (GameObject.Find ("Dog_img"));
		// Slots 1 to 11 are requested but only ten images appear, with local x equal to the slot
		// numbers 1 to 10, so slot 11 draws nothing.
		for (int i = 1; i <= 11; i++) {
			Picture.Paint ("Cat_img", "img_animal", i);
		}
		Image[] cats = Object.FindObjectsOfType<Image> ().Where (image => image.name == "Cat_img").ToArray ();
		Assert.Equal (Enumerable.Range (1, 10).Select (i => (float)i), cats.Select (c => c.transform.localPosition.x));
	}
}
