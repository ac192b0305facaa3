/*
 * Drives the game through its scenes as a player would: the loading bar, the title and credit
 * screens, then floors, fights, food, the exit and game over. Each test begins with Play.Start or
 * Play.Game, which reset the program's static fields and seed the random numbers with 1, so floor
 * layouts and rolls repeat from run to run. Host then advances frames, holds keys and clicks
 * buttons, and the asserts read positions, HP, HUD texts, sounds and the fade image. The HP
 * figures follow from 15 MaxHP at level 1 and 25 at level 3, with each step costing 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game as it is played, from the scenes of example/.
public class GameJobs {
	[Fact]
	public void Boot_climbs_the_bar_while_Main_loads_then_shows_the_title() {
		Play.Start ("Loading");
		Slider bar = Object.FindObjectOfType<Slider> ();
		List<float> values = new List<float> ();
		// One bar value is recorded per frame for as long as Loading is the current scene, so the
		// list covers the whole load.
		while (Host.Scene == "Loading") {
			Host.Step ();
			values.Add (bar.value);
		}
		// The sorted list matching the original proves the bar never goes back. More than five
		// distinct values shows it climbs in stages rather than jumping, and the last sample must
		// be full at 1.
		Assert.Equal (values.OrderBy (v => v), values);
		Assert.True (values.Distinct ().Count () > 5);
		Assert.Equal (1f, values.Last ());
		Assert.Contains ("ok", Host.Sounds);
		Host.Idle ();
		Assert.Equal ("Main", Host.Scene);
		Assert.NotNull (Object.FindObjectOfType<Title> ());
	}

	[Fact]
	public void Title_plays_its_BGM_fades_in_and_Start_and_Credit_open_their_scenes() {
		Play.Start ("Main");
		Host.Step ();
		// The fade image is enabled on the first frame and is disabled once the scene has settled.
		Assert.True (Play.Fade ().enabled);
		Host.Idle ();
		Assert.False (Play.Fade ().enabled);
		Assert.Equal ("なぞなぞ", Host.BGM);

		Assert.True (Host.Click ("Start"));
		// After 1.45 s the fade is fully opaque but the scene is still Main, so only the following
		// Idle lets Game load. The two sounds must come in the order kettei-01, then kaidan.
		Host.Run (1.45f);
		Assert.Equal (new[] { "kettei-01", "kaidan" }, Host.Sounds);
		Assert.Equal (1f, Play.Fade ().color.a);
		Assert.Equal ("Main", Host.Scene);
		Host.Idle ();
		Assert.Equal ("Game", Host.Scene);
		Assert.False (Play.Fade ().enabled);

		Play.Start ("Title");
		Host.Idle ();
		Host.Click ("Credit");
		Host.Idle ();
		Assert.Equal ("Credit", Host.Scene);
	}

	[Fact]
	public void Credit_Back_fades_removes_the_enemies_and_opens_the_title() {
		Play.Start ("Credit");
		Host.Idle ();
		// The enemy is made inside the Credit scene so the test can see that leaving through Back
		// removes units that exist at that moment.
		Unit enemy = UnitManager.Create (Unit.uParty.Enemy, "ハッター", 0, 0);
		Host.Click ("Back");
		Host.Run (1.45f);
		Assert.Equal (1f, Play.Fade ().color.a);
		Host.Idle ();
		Assert.Equal ("Title", Host.Scene);
		// Unity's overloaded == makes a destroyed object compare equal to null, so this checks
		// that the enemy was destroyed. The unit list must also be empty.
		Assert.True (enemy == null);
		Assert.Empty (UnitManager.unitList);
		Assert.False (Play.Fade ().enabled);
	}

	[Fact]
	public void A_new_game_builds_floor_1_around_the_player() {
		Unit player = Play.Game (false);
		Assert.Single (Object.FindObjectsOfType<GameManager> ());
		// The 140 tiles form a 14 by 10 grid: the 12 by 8 floor from (0,0) to (11,7) plus a
		// one-tile ring of border tiles, which (-1,4) and (12,8) sample.
		Assert.Equal (140, Object.FindObjectsOfType<Tile> ().Length);
		Assert.Equal ("×", Terrain2D.GetTileType (-1, 4));
		Assert.Equal ("×", Terrain2D.GetTileType (12, 8));
		Assert.Equal ("陸", Terrain2D.GetTileType (11, 7));
		// Walls and food are random, so only ranges are checked. Floor 1 has no enemies and puts
		// its exit in the far corner (11,7).
		Assert.InRange (Object.FindObjectsOfType<Wall> ().Length, 8, 19);
		Assert.InRange (Object.FindObjectsOfType<Item> ().Length, 1, 4);
		Assert.Equal (0, UnitManager.CountActive (Unit.uParty.Enemy));
		Assert.Equal (new Vector2 (11, 7), Play.At (Object.FindObjectOfType<ExitStep> ()));
		Assert.Equal ("ありす", player.NickName);
		Assert.Equal (Vector2.zero, Play.At (player));
		Assert.Equal ("1", Play.Text ("FloorText"));
		Assert.Equal ("15 / 15", Play.Text ("HPText"));
		Assert.Equal ("えんかうんと", Host.BGM);
	}

	[Fact]
	public void Arrow_and_numpad_keys_move_one_tile_for_1_HP_and_walls_border_and_units_block() {
		Unit player = Play.Game ();
		Play.Arrow ("Horizontal", 1);
		Assert.Equal (new Vector2 (1, 0), Play.At (player));
		Play.Arrow ("Vertical", 1);
		Play.Key (KeyCode.Keypad9);
		Assert.Equal (new Vector2 (2, 2), Play.At (player));
		Play.Key (KeyCode.Keypad1);
		Play.Key (KeyCode.Keypad2);
		Play.Key (KeyCode.Keypad4);
		Assert.Equal (new Vector2 (0, 0), Play.At (player));
		// Six steps from (0,0) take 15 HP down to 9: right, up, keypad 9 to (2,2), then keypad 1,
		// 2 and 4 back to (0,0).
		Assert.Equal (9, player.HP);

		// Each refused move below leaves the position and HP unchanged, so a blocked step costs
		// nothing. The moves are off the border, into the new wall at (1,1), and into an ally at
		// (0,1).
		Play.Key (KeyCode.Keypad1);
		Wall.Create (1, 1);
		Play.Key (KeyCode.Keypad9);
		UnitManager.Create (Unit.uParty.Ally, "ありす", 0, 1);
		Host.Step ();
		Play.Arrow ("Vertical", 1);
		Assert.Equal (new Vector2 (0, 0), Play.At (player));
		Assert.Equal (9, player.HP);
	}

	[Fact]
	public void Stepping_toward_an_enemy_attacks_it_until_it_blinks_and_is_gone() {
		Unit player = Play.Game ();
		Unit enemy = Play.Enemy ("ハッター", 1, 0);
		Host.Hold ("Horizontal", 1);
		// Holding right for 0.15 s catches the hit effect over the enemy's tile mid-animation.
		// After Idle the effect is gone and the player has not moved, since stepping at an enemy
		// attacks it.
		Host.Run (0.15f);
		Assert.Equal (new Vector2 (1, 0), Play.At (GameObject.Find ("Effect 打撃").transform));
		Host.Idle ();
		Assert.Null (GameObject.Find ("Effect 打撃"));
		Assert.Equal (Vector2.zero, Play.At (player));
		Assert.Equal (2, enemy.HP);
		Play.Arrow ("Horizontal", 1);
		Assert.Equal ("ハッター を やっつけた。", Play.Text ("MessageText"));
		Assert.False (enemy.gameObject.activeSelf);
		Assert.Equal (Unit.uCondition.Dead, enemy.Condition);
		// The enemy goes from 12 to 2 HP, and the second hit kills it. It is deactivated and
		// marked Dead rather than destroyed, and the player ends at 3 of 15 HP.
		Assert.Equal (3, player.HP);
	}

	[Fact]
	public void Enemies_take_two_rounds_moving_toward_the_player_and_attacking_in_line() {
		Unit player = Play.Game ();
		player.Level = 3;
		player.HP = 25;
		Unit rabbit = Play.Enemy ("いたずらうさぎ", 1, 2);
		Unit hatter = Play.Enemy ("ハッター", 5, 3);
		Play.Arrow ("Vertical", 1);
		Assert.Equal (new Vector2 (1, 2), Play.At (rabbit));
		Assert.Equal (new Vector2 (4, 2), Play.At (hatter));
		// One step up leaves the player at (0,1) with 24 HP. Ending at 4 means 20 damage arrived
		// that turn, though the message shows a hit of 10. After both enemies act, the turn and
		// one action are back with the player.
		Assert.Equal (4, player.HP);
		Assert.Equal ("ありす に 10 の ダメージ！", Play.Text ("MessageText"));
		Assert.True (GameManager.singleton.playerTurn);
		Assert.Equal (1, player.Action);
	}

	[Fact]
	public void Food_heals_20_up_to_MaxHP_for_the_player_and_for_an_enemy() {
		Unit player = Play.Game ();
		player.Level = 3;
		player.HP = 3;
		Item.Create (1, 0);
		Item.Create (2, 0);
		Play.Arrow ("Horizontal", 1);
		// Level 3 gives 25 MaxHP. Here 3 less 1 for the step is 2, plus 20 makes 22. The next step
		// makes 21, and plus 20 would be 41, capped at 25. Each pickup plays cursor04.
		Assert.Equal (22, player.HP);
		Assert.Equal ("お腹が20ポイント回復した。", Play.Text ("MessageText"));
		Play.Arrow ("Horizontal", 1);
		Assert.Equal (25, player.HP);
		Assert.Equal (2, Host.Sounds.Count (s => s == "cursor04"));

		Unit enemy = Play.Enemy ("ハッター", 5, 5);
		enemy.HP = 1;
		Item food = Item.Create (5, 4);
		// Moving the enemy onto the food by name shows enemies pick food up too. Its 1 HP plus 20
		// is capped at its 12, the food is deactivated, and the message reports the loss.
		UnitManager.Move ("ハッター", 5, 4);
		Host.Idle ();
		Assert.Equal (12, enemy.HP);
		Assert.False (food.gameObject.activeSelf);
		Assert.Equal ("ハッターにアイテムを拾われてしまった！", Play.Text ("MessageText"));
	}

	[Fact]
	public void The_exit_leads_to_the_next_floor_keeping_the_player() {
		Unit player = Play.Game ();
		// Move with false places the player beside the exit at (11,7). Stepping onto it builds
		// floor 2, with one enemy and the exit at (0,0), while the same player object stands at
		// (11,7) with 14 HP after the step.
		player.Move (10, 7, false);
		Play.Arrow ("Horizontal", 1);
		Assert.Contains ("kaidan", Host.Sounds);
		Assert.Equal ("2", Play.Text ("FloorText"));
		Assert.Equal (2, GameManager.singleton.Level);
		Assert.Single (Object.FindObjectsOfType<GameManager> ());
		Assert.Equal (new Vector2 (0, 0), Play.At (Object.FindObjectOfType<ExitStep> ()));
		Assert.Equal (1, UnitManager.CountActive (Unit.uParty.Enemy));
		Assert.InRange (Object.FindObjectsOfType<Wall> ().Length, 8, 19);
		Assert.Same (player, GameManager.playerUnit);
		Assert.Equal (new Vector2 (11, 7), Play.At (player));
		Assert.Equal (14, player.HP);
		Assert.Equal ("14 / 15", Play.Text ("HPText"));
		Assert.False (Play.Fade ().enabled);
	}

	[Fact]
	public void At_0_HP_the_game_is_over_and_ReStart_or_Exit_follow() {
		Unit player = Play.Game ();
		player.HP = 1;
		Play.Arrow ("Horizontal", 1);
		Assert.Equal ("ありす は つかれてしまった……。", Play.Text ("MessageText"));
		Assert.NotNull (GameObject.Find ("GameOver"));
		Assert.False (player.gameObject.activeSelf);

		Host.Click ("ReStart");
		Host.Run (1.45f);
		// ReStart fades to opaque white. Then the same player object is back at (0,0) with the
		// full 15 HP on floor 1.
		Assert.Equal (new Color (1, 1, 1, 1), Play.Fade ().color);
		Host.Idle ();
		Assert.Null (GameObject.Find ("GameOver"));
		Assert.Equal (Vector2.zero, Play.At (player));
		Assert.Equal (15, player.HP);
		Assert.Equal ("1", Play.Text ("FloorText"));
		// The restarted floor 1 gets fresh walls and food, so they are cleared to make sure the
		// right step lands on (1,0).
		Wall.Manager.RemoveAll ();
		Item.Manager.RemoveAll ();
		Play.Arrow ("Horizontal", 1);
		Assert.Equal (new Vector2 (1, 0), Play.At (player));

		player.HP = 1;
		Play.Arrow ("Horizontal", 1);
		Host.Click ("Exit");
		// The second game over shows the buttons again, and Exit sets Host.Quit.
		Assert.True (Host.Quit);
	}

	[Fact]
	public void The_HUD_shows_HP_every_frame() {
		Unit player = Play.Game ();
		player.HP = 6;
		Host.Step ();
		// 6 of 15 HP is 0.4, compared to four decimal places.
		Assert.Equal (0.4f, GameObject.Find ("HPBar").GetComponent<Slider> ().value, 4);
		Assert.Equal ("6 / 15", Play.Text ("HPText"));
	}
}
