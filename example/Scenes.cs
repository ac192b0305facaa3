// The host's part, in Unity's place: the project's layers, tags and sorting layers, its prefabs and its
// scenes, built in code with their fields set as Unity's serializer would set them.
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes {
	static GameObject gameManager, wall, item, exitStep, askButton;

	public static void Register() {
		if (gameManager != null) {
			return;
		}
		Host.Layers [8] = "blockingLayer";
		Host.Layers [9] = "Item";
		Host.Layers [10] = "Unit";
		Host.Layers [30] = "Terrain";
		Host.Layers [31] = "BlockingTerrain";
		Host.Tags.Add ("Exit");
		Host.SortingLayers.Insert (0, "Floor1");

		wall = TokenPrefab<Wall> ("Prefabs/Wall", "forest_10", "blockingLayer", 0.9f, false);
		wall.GetComponent<Wall> ().dmgSprite = Bitmap.GetSprite ("wall_broken");
		item = TokenPrefab<Item> ("Prefabs/Item", "foods_1", "Item", 0.2f, true);
		exitStep = TokenPrefab<ExitStep> ("Prefabs/ExitStep", "stairs", "Item", 0.2f, true);
		exitStep.tag = "Exit";
		TokenPrefab<StarParticle> ("Prefabs/Effect/StarParticle", "star", "Default", 0, false);
		UnitPrefab ("ありす", "alice", 10, 1, Unit.uCondition.Nomal);
		UnitPrefab ("いたずらうさぎ", "rabbit", 6, 2, Unit.uCondition.Slow);
		UnitPrefab ("ハッター", "hatter", 8, 1, Unit.uCondition.Sleep);
		askButton = Host.Prefab (null, () => NewButton ("AskButton", null, "", null));
		gameManager = Host.Prefab ("Prefabs/GameManager", GameManagerPrefab);

		Host.AddScene ("Loading", LoadingScene);
		Host.AddScene ("Main", TitleScene);
		Host.AddScene ("Title", TitleScene);
		Host.AddScene ("Game", GameScene);
		Host.AddScene ("Credit", CreditScene);
	}

	//---------------------------------------------------------------- scenes

	static void LoadingScene() {
		Transform canvas = NewCanvas ("Canvas", null);
		Set (new GameObject ("Loading").AddComponent<Loading> (), "_loadingBar", NewUI ("LoadingBar", canvas).AddComponent<Slider> ());
	}

	static void TitleScene() {
		Transform canvas = NewCanvas ("Canvas", null);
		Title title = new GameObject ("Title").AddComponent<Title> ();
		title.titleLogo = NewUI ("Logo", canvas);
		title.titleLogo.AddComponent<Image> ().sprite = Bitmap.GetSprite ("title_logo");
		title.startButtom = NewButton ("Start", canvas, "はじめる", title.OnClickStart);
		title.creditButton = NewButton ("Credit", canvas, "クレジット", title.OnClickCredit);
	}

	static void CreditScene() {
		Transform canvas = NewCanvas ("Canvas", null);
		Credit credit = new GameObject ("Credit").AddComponent<Credit> ();
		NewText ("CreditText", canvas, "クレジット");
		NewButton ("Back", canvas, "もどる", credit.OnClickBack);
	}

	static void GameScene() {
		new GameObject ("AutoLoader").AddComponent<AutoLoader> ().gameManager = gameManager;
		FieldManager field = new GameObject ("FieldManager").AddComponent<FieldManager> ();
		field.wallTile = wall;
		field.itemTile = item;
		field.exitTile = exitStep;

		Ask ask = new GameObject ("Ask").AddComponent<Ask> ();
		Set (ask, "askButtonPrefab", askButton);
		Transform window = NewUI ("ConfirmWindow", NewCanvas ("MainCanvas", ask.transform)).transform;
		window.gameObject.AddComponent<Image> ();
		NewText ("ConfirmText", window, "");
		NewButton ("Yes", window, "", null);
		NewButton ("No", window, "", null);
	}

	//---------------------------------------------------------------- prefabs

	static GameObject GameManagerPrefab() {
		GameObject root = new GameObject ("GameManager");
		GameManager manager = root.AddComponent<GameManager> ();
		Transform hud = NewCanvas ("HUD", root.transform);
		Set (manager, "hpBar", NewUI ("HPBar", hud).AddComponent<Slider> ());
		Set (manager, "hpText", NewText ("HPText", hud, ""));
		Set (manager, "floorText", NewText ("FloorText", hud, ""));
		GameObject gameOver = NewUI ("GameOver", hud);
		gameOver.AddComponent<Image> ();
		NewText ("GameOverText", gameOver.transform, "GAME OVER");
		NewButton ("ReStart", gameOver.transform, "もういちど", manager.OnClickReStart);
		NewButton ("Exit", gameOver.transform, "おわる", manager.OnClickExit);
		Set (manager, "gameOver", gameOver);
		return root;
	}

	static GameObject TokenPrefab<T>(string path, string sprite, string layer, float size, bool trigger) where T : Token {
		return Host.Prefab (path, () => {
			GameObject go = new GameObject (path.Substring (path.LastIndexOf ('/') + 1));
			go.layer = LayerMask.NameToLayer (layer);
			go.AddComponent<SpriteRenderer> ().sprite = Bitmap.GetSprite (sprite);
			if (size > 0) {
				BoxCollider2D box = go.AddComponent<BoxCollider2D> ();
				box.size = new Vector2 (size, size);
				box.isTrigger = trigger;
			}
			go.AddComponent<T> ();
			return go;
		});
	}

	// Stats are within the Range attributes of Unit: HP is the base from which MaxHP grows with the level.
	static void UnitPrefab(string name, string sprite, int hp, int action, Unit.uCondition condition) {
		Unit unit = TokenPrefab<Unit> ("Prefabs/Unit/" + name, sprite, "Unit", 0.6f, false).GetComponent<Unit> ();
		unit.GetComponent<SpriteRenderer> ().sortingOrder = 1;
		unit.NickName = name;
		unit.Action = unit.ActionMax = action;
		unit.Condition = condition;
		Set (unit, "m_HP", hp);
		foreach (string stat in new[] { "m_MP", "m_ATK", "m_DEF", "m_TEC", "m_SPD", "m_LUC" }) {
			Set (unit, stat, 5);
		}
	}

	//---------------------------------------------------------------- helpers

	static void Set(object target, string field, object value) {
		target.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue (target, value);
	}

	static GameObject NewUI(string name, Transform parent) {
		GameObject go = new GameObject (name);
		go.AddComponent<RectTransform> ().SetParent (parent, false);
		return go;
	}

	static Transform NewCanvas(string name, Transform parent) {
		GameObject go = NewUI (name, parent);
		go.AddComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceOverlay;
		go.AddComponent<CanvasScaler> ();
		return go.transform;
	}

	static Text NewText(string name, Transform parent, string text) {
		Text label = NewUI (name, parent).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	static GameObject NewButton(string name, Transform parent, string label, UnityAction onClick) {
		GameObject go = NewUI (name, parent);
		go.AddComponent<Image> ();
		Button button = go.AddComponent<Button> ();
		if (onClick != null) {
			button.onClick.AddListener (onClick);
		}
		NewText ("Text", go.transform, label);
		return go;
	}
}
