/*
 * Runs the turn loop for the dungeon scene and persists across scene loads. Update handles the
 * player's turn from input until their Action runs out. It then starts a coroutine that runs
 * status, move and attack passes for living enemies with action left before handing the turn back.
 * TurnChange calls ExtendAction on living units at each switch. Going down a floor fades out and
 * reloads the Game scene, and OnLevelWasLoaded raises Level and rebuilds the map. GameOver
 * disables the loop until a restart calls InitGame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;

public class GameManager : MonoBehaviour {
	public static GameManager singleton = null;
	public static GameObject player;	// プレイヤー
	public static Unit playerUnit;	// プレイヤーのデータ
	private AsyncOperation _async;

	[HideInInspector]
	public bool playerTurn = true;					// 主導権
	public int Level = 1;

	[SerializeField]
	private Slider hpBar;		// hpバー
	[SerializeField]
	private Text hpText;		// hpの値
	[SerializeField]
	private Text floorText;		// フロアの値
	[SerializeField]
	private GameObject gameOver;

	private bool isPlayerTurnStarted;
	private bool isEnemyMoving;	// 敵を動かしている時はtrue	

	void Awake() {
		if(singleton == null){
			singleton = this;
		}else if(singleton != this){
			Destroy(gameObject);
		}
		DontDestroyOnLoad (gameObject);	// シーンが切り替わってもオブジェクトを破棄しない
	}

	void Start() {
		InitGame ();
	}

	//ゲームの初期化
	void InitGame() {
		gameOver.SetActive (false);

		//２回目以降ゲームオーバー等で再び始める時、主人公とVolumeは削除されずに残(ってな)る
		if (playerUnit == null) {
			//プレイヤーを生成し、config情報をロード
			playerUnit = UnitManager.Create (Unit.uParty.Ally, "ありす", 0.0f, 0.0f);
			player = playerUnit.gameObject;

			Debug.Log ("プレイヤー =" + player);
		} else {
			// On a restart the existing player unit is healed and relaunched at (0, 0) instead of
			// being created again.
			playerUnit.FullRecover();
			playerUnit.Launch (0.0f, 0.0f);
		}

		//BMG
		Sound.PlayBGM("えんかうんと");

		//マップ生成
		Level = 1;
		floorText.text = Level.ToString();
		Terrain2D.ClearAll ();
		Wall.Manager.RemoveAll ();
		Item.Manager.RemoveAll ();
		ExitStep.Manager.RemoveAll ();
		UnitManager.RemoveAll (Unit.uParty.Enemy);	// 敵を全滅

		FieldManager.CreateMap (Level);

		base.enabled = true;
	}

	void Update() {
		// Nothing advances while a fight or takedown is in progress, so turns wait for those to
		// end.
		if(Unit.isFighting) {return;	}
		if(Unit.isTakingDown) {return;}
		if (playerUnit.Condition == Unit.uCondition.Dead) {
			GameOver ();
			return;
		}

		if(playerTurn){
			// プレイヤーの動作
			if (isPlayerTurnStarted == false) {
				if(playerUnit.Action > 0) {
					playerUnit.CheckUnderFoot ();
				}

				// Status is checked once per remaining action point at the start of the turn, and
				// only once per turn because isPlayerTurnStarted is then set.
				for(int i=0 ;i < playerUnit.Action ; i++){
					CheckCondition (playerUnit);
				}
				isPlayerTurnStarted = true;
			}
			//テンキーで移動
			// X軸とY軸の値を保存

			int horizonMove = 0;
			int verticalMove = 0;
			// X軸とY軸の値を保存
			horizonMove = (int)Input.GetAxisRaw ("Horizontal");
			verticalMove = (int)Input.GetAxisRaw ("Vertical");
			// Axis input wins; KeyController is read only when both axes are zero.
			if (horizonMove == 0 && verticalMove == 0) {
				horizonMove = KeyController.GetPressKey ("X");
				verticalMove = KeyController.GetPressKey ("Y");
			}

			if (horizonMove != 0 || verticalMove != 0) {
				if(playerUnit.Action > 0){
					// Moves one cell: the int cast turns axis values into -1, 0 or 1, so pressing
					// right from (3, 2) targets (4, 2).
					float px = player.transform.position.x + horizonMove;
					float py = player.transform.position.y + verticalMove;

					playerUnit.MovePlayer (px , py);
				}
            }

			if (playerUnit.Action <= 0 && !Unit.isFighting && !isEnemyMoving) {
				isPlayerTurnStarted = false;
				TurnChange (false);
			}
		}else if(playerTurn == false && isEnemyMoving == false){
			Debug.Log ("敵ターン");
			//敵の動作
			StartCoroutine (EnemyTurnAction ());
		}
		
	}

	// Unityのフレームが終了した時点の処理
	void LateUpdate() {
		// プレイヤーの現在のHPをパーセントで渡す
		float hp = playerUnit.HP;
		float maxHP = playerUnit.MaxHP;

		// Both values are floats, so the bar gets a fraction; for example, 30 of 120 HP gives
		// 0.25.
		hpBar.value = hp / maxHP;

		hpText.text = playerUnit.HP + " / " + playerUnit.MaxHP;
	}

	/// <summary>
	/// 敵の移動判定
	/// </summary>
	/// <returns>The enemy can move.</returns>
	IEnumerator EnemyTurnAction() {		//敵キャラの移動判定
		isEnemyMoving = true;
		if (UnitManager.CountActive (Unit.uParty.Enemy) == 0) {
			isEnemyMoving = false;
			TurnChange (true);
			yield break;
		}

		// The status, move and attack passes run twice per enemy turn; each pass handles every
		// qualifying enemy before the next pass starts.
		for (int i=0; i<2; i++) {
			
			foreach(Unit enemy in UnitManager.unitList){
				if (enemy.Party != Unit.uParty.Enemy || enemy.isAlive != true || enemy.Action <= 0) continue;

				if (CheckCondition (enemy)) {
					yield return new WaitForSeconds (0.4f);
				}
			}

			foreach(Unit enemy in UnitManager.unitList){
				if (enemy.Party != Unit.uParty.Enemy || enemy.isAlive != true || enemy.Action <= 0) continue;
				
				while (Unit.isFighting || Unit.isTakingDown){
					yield return null;
				}
				enemy.EnemyMove (playerUnit);
				yield return new WaitForEndOfFrame ();
			}
			
			yield return new WaitForEndOfFrame ();

			foreach(Unit enemy in UnitManager.unitList){
				if (enemy.Party != Unit.uParty.Enemy || enemy.isAlive != true || enemy.Action <= 0) continue;
				
				while (Unit.isFighting || Unit.isTakingDown){
					yield return null;
				}
				enemy.EnemyAttack (playerUnit);
				yield return new WaitForEndOfFrame ();
			}
		}
		// TurnChange runs before the flag clears, so on its next frame Update sees playerTurn as
		// true and does not start another coroutine.
		TurnChange (true);
		isEnemyMoving = false;
	}

	/// <summary>
	/// Returns true only when a status message was shown, which EnemyTurnAction uses as a cue to
	/// pause 0.4 s.
	/// </summary>
	public bool CheckCondition(Unit unit) {
		if (unit.isAlive == false) {
			return false;
		}

		switch (unit.Condition) {
		case Unit.uCondition.Dead://死亡
			unit.Action = 0;
			Message.Exec (unit.NickName + "は力尽きて動けない……。");
			return true;
		case Unit.uCondition.Sleep://睡眠
			// Range(0, 100) yields 0–99, so values below 50 give an even chance of staying asleep.
			if (Random.Range (0, 100) < 50) {
				unit.Finish (1);
				Message.Exec (unit.NickName + "は眠っている……。");
			} else {
				unit.Condition = Unit.uCondition.Nomal;
				Message.Exec (unit.NickName + "は目を覚ました！");
			}
			return true;
		case Unit.uCondition.Slow://鈍足:1回おきに行動できない
			// skipMove flips on every check, so a Slow unit calls Finish(1) every other time;
			// false is returned because no message is shown.
			unit.skipMove = !unit.skipMove; 
			if (unit.skipMove) {
				unit.Finish (1);
			}
			return false;
		}

		return false;
	}
	
	//TurnChangeでプレイヤーの行動数を得る メソッド
	//ターン制管理　プレイヤー → 敵全キャラ →
	static public void TurnChange(bool turn) {
		singleton._TurnChange (turn);
	}
	void _TurnChange(bool turn) {//ターンが変わる
		foreach (Unit unit in UnitManager.unitList) {
			if (unit.isAlive) {
				unit.ExtendAction ();
			}
		}
		
		playerTurn = turn;
	}

	static public void GotoNextStage() {
		singleton._GotoNextStage ();
	}
	void _GotoNextStage() {
		Sound.PlaySE("kaidan");
		Screen.FadeOut (0.5f);
		StartCoroutine (NextSceneLoading ("Game"));
	}
	
	/// <summary>
	/// 次のシーンを読み込む
	/// </summary>
	/// <param name="scene">Scene.</param>
	IEnumerator NextSceneLoading(string scene) {
		// Disabling the component stops Update during the 2 s wait and the load.
		this.enabled = false;
		yield return new WaitForSeconds(2.0f);

		_async = SceneManager.LoadSceneAsync (scene);

		// While activation is held back, progress stops at 0.9, so the loop waits for that value
		// and then lets the scene activate.
		_async.allowSceneActivation = false;
		
		while(_async.progress < 0.9f) {
			
			print ("_async = " + _async.progress);
			yield return 0;
		}
		Debug.Log("ロード完了");

		_async.allowSceneActivation = true;
		
		yield return (_async);
		this.enabled = true;
	}

	/// <summary>
	/// シーンが読み込まれた時に呼ばれる関数
	/// </summary>
	void OnLevelWasLoaded(int index) {
		//初期化

		//맵 확인
		Level ++;
		// Level was raised just above, so CreateMap builds the next floor; the old floor's tiles,
		// tokens and enemies are released first.
		Terrain2D.ClearAll ();
		Wall.Manager.RemoveAll ();
		Item.Manager.RemoveAll ();
		ExitStep.Manager.RemoveAll ();
		UnitManager.RemoveAll (Unit.uParty.Enemy);	// 敵を全滅

		FieldManager.CreateMap (Level);

		//ゲーム再生
		playerTurn = true;

		Screen.FadeIn (0.5f);
		floorText.text = Level.ToString();
	}

	void GameOver() {
		this.enabled = false;
		gameOver.SetActive (true);

	}

	public void OnClickReStart() {
		Sound.PlaySE ("kettei-01");
		StartCoroutine (ReStarting ());	// ゲーム開始
	}

	IEnumerator ReStarting() {
		yield return new WaitForSeconds(0.5f);
		Screen.WhiteOut (1.0f);

		yield return new WaitForSeconds(1.0f);
		InitGame ();
		Screen.WhiteIn (1.0f);
		yield return new WaitForSeconds(1.0f);
	}

	

	public void OnClickExit() {
		Sound.PlaySE("kettei-01");
		Application.Quit();
	}
}
