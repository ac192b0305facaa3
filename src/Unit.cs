/*
 * Grid unit that moves, fights and dies on a tile board, and registers itself with UnitManager on
 * Start. Player input goes through MovePlayer, which either attacks an opposing unit on the target
 * cell or walks there; enemy turns call EnemyMove or EnemyAttack. prevMovePos holds each unit's
 * reserved cell and is set before any animation, and other units read it to find occupied cells
 * and targets. The static isFighting and isTakingDown flags are shared by all units and block
 * MovePlayer while any attack or death sequence runs. Finish spends action stamina after each move
 * or attack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
[System.Serializable]
public class Unit : Token {
	[HideInInspector] int m_ID;
	public int ID { get { return m_ID; } }
	public string NickName;
	public enum uParty { Ally, Enemy, Neutral };
	public uParty Party;
	public enum uElement { None, Fire, Water, Leaf, Holy, Dark };
	public uElement Element = uElement.None;
	public enum uCondition { Nomal, Poison, Sleep, Slow, Dead };
	public uCondition Condition = uCondition.Nomal;
	/// <summary>
	/// Finish spends it and ExtendAction refills it to ActionMax.
	/// </summary>
	[SerializeField] [Range(0, 2)][Header("▼Unit Status▼")] public int Action = 1;//行動スタミナ
	[SerializeField] [Range(0, 2)] public int ActionMax = 1;//行動スタミナ総計
	[HideInInspector] public bool skipMove; // 強制的に行動待ちにする
	public enum uType { Walk, Sky, Sea };
	public uType TYPE = uType.Walk; // 空・海の特性
	[Range(0, 9)] public int MV;				// 移動回数
	[Range(0, 9999)] public int Cost = 0;       // 出撃コスト
	[Range(1, 99)] [SerializeField] public int Level = 1;	// レベル
	[Range(0, 100)] public int Exp = 0;       // 経験値
	int m_totalExp;
	[Header("▼基礎ポイント▼")]
	[SerializeField] [Range(1, 99)] int m_HP;			// 基礎ＨＰ
	[SerializeField] [Range(1, 99)] int m_MP;			// 基礎ＭＰ
	[SerializeField] [Range(1, 99)] int m_ATK;			// 攻撃力
	[SerializeField] [Range(1, 99)] int m_DEF;			// 防御力
	[SerializeField] [Range(1, 99)] int m_TEC;			// 技量
	[SerializeField] [Range(1, 99)] int m_SPD;			// 素早さ
	[SerializeField] [Range(1, 99)] int m_LUC;			// 運
	/// <summary>
	/// Damage clamps it at 0, the recover methods cap it at MaxHP, and UnitManager.Create sets it
	/// to MaxHP.
	/// </summary>
	[HideInInspector] public int HP = 9999;				// 現在のＨＰ
	[HideInInspector] public int MP = 9999;				// 現在のＭＰ
	[HideInInspector] public Unit targetUnit;		// 攻撃対象

	public List<WeaponData> Weapon;
	float _ATK_interval;

	public int TotalExp { get { return m_totalExp; } }
	/// <summary>
	/// Each derived stat adds half of base times Level with integer division: base 10 gives 10 +
	/// 30/2 = 25 at Level 3 and 15 at Level 1.
	/// </summary>
	public int MaxHP { get { return m_HP + m_HP * Level / 2; } }
	public int MaxMP { get { return m_MP + m_MP * Level / 2; } }
	public int ATK { get { return m_ATK + m_ATK * Level / 2; } }
	public int DEF { get { return m_DEF + m_DEF * Level / 2; } }
	public int TEC { get { return m_TEC + m_TEC * Level / 2; } }
	public int SPD { get { return m_SPD + m_SPD * Level / 2; } }
	public int LUC { get { return m_LUC + m_LUC * Level / 2; } }

	float _gravity;			// 重力加速度
	float _groundY;				// 着地時のY座標
	float _aTime;               // 経過時間

	/// <summary>
	/// Cell the unit occupies or is moving to. Move writes it before animating, so SearchBlockObj,
	/// isInsideRange and Attack see the destination while the sprite is still in transit.
	/// </summary>
	Vector2 prevMovePos; // 移動経路の予約
	
	//移動中を判定するフラグ
	[HideInInspector] public bool isMoving = false;
	IEnumerator moveRoutine; // 実行中の移動コルーチン
	/// <summary>
	/// Static and shared by every unit. They are set while a death or attack sequence runs, and
	/// MovePlayer refuses input while either one is true.
	/// </summary>
	public static bool isTakingDown = false;
	public static bool isFighting = false;

	void Start()
	{
		// Registration also reparents the unit under the ally or enemy folder object.
		UnitManager.AddUnitList(this);
		prevMovePos = transform.position;
	}
	public void Finish(int num = 1)
	{
		Action -= num;
		// Allies also lose 1 HP per call, so every action costs them health and can end in Death.
		if (Party == uParty.Ally)
		{
			Damage(1);
		}
	}
	public void ExtendAction()
	{
		Action = ActionMax;
	}
	public void Damage(int dam)
	{
		// A unit already at 0 ignores further hits, so Death starts only once per fall to zero.
		if (HP <= 0)
		{
			return;
		}
		HP = Mathf.Max(HP - dam, 0);
		if (HP <= 0)
		{
			Death();
		}
	}

	public void RecoverHP(int recover)
	{
		HP = Mathf.Min(HP + recover, MaxHP);
	}
	public void RecoverMP(int recover)
	{
		MP = Mathf.Min(MP + recover, MaxMP);
	}
	public void FullRecover()
	{
		ExtendAction();
		// 99999 is above any reachable maximum (base 99 at Level 99 gives 99 + 4900 = 4999), so
		// the caps in RecoverHP and RecoverMP turn these into full refills.
		RecoverHP(99999);
		RecoverMP(99999);
		Condition = uCondition.Nomal;
	}

	public void Launch(float px, float py)
	{
		// An already active unit only logs. Otherwise the unit revives with at least 1 HP, its
		// reserved cell resets to the spawn point, and the object is activated.
		if (gameObject.activeInHierarchy)
		{
			Debug.Log(name + "は既に出撃しています");
			return;
		}
		HP = Mathf.Max(1, HP);
		transform.position = new Vector2(px, py);
		prevMovePos = transform.position;
		Condition = uCondition.Nomal;
		gameObject.SetActive(true);
	}
	public void Escape()
	{
		gameObject.SetActive(false);
	}
	public void Death()
	{
		StartCoroutine(DestroyAnime());
	}
	//ユニットが使用不可能になるとき（死亡時）の会話
	IEnumerator DestroyAnime()
	{
		// The component and its collider are switched off while the message and blinking play.
		// They are restored at the end, after the unit is marked Dead and hidden.
		isTakingDown = true;
		this.enabled = false;
		BoxColliderEnabled = false;
		yield return new WaitForSeconds(0.4f);
		if (Party == uParty.Ally)
		{
			Message.Exec(NickName + " は つかれてしまった……。", -1);
		}
		else
		{
			Message.Exec(NickName + " を やっつけた。", -1);
		}
		for (int i = 0; i < 5; i++)
		{
			// Odd passes dim the sprite, giving 1, 0.4, 1, 0.4, 1 over five 0.1 s steps.
			if (i % 2 > 0)
			{
				Alpha = 0.4f;
			}
			else
			{
				Alpha = 1.0f;
			}
			yield return new WaitForSeconds(0.1f);
		}
		Condition = uCondition.Dead;
		SetActive(false);
		this.enabled = true;
		BoxColliderEnabled = true;
		isTakingDown = false;
	}
	public bool isAlive
	{
		get
		{
			// An inactive object, negative HP or the Dead condition each count as not alive;
			// UnitManager.CountActive depends on this.
			if (!gameObject.activeInHierarchy)
			{
				return false;
			}
			if (HP < 0)
			{
				return false;
			}
			if (Condition == uCondition.Dead)
			{
				return false;
			}
			return true;
		}
	}

	public bool MovePlayer(Vector2 end)
	{
		return MovePlayer(end.x, end.y);
	}

	public bool MovePlayer(float px, float py)
	{
        // Refuses while this unit is dead, while any unit is attacking or dying, or while this
        // unit's move animation runs. Returns true only when an action was spent.
        if (!isAlive)
        {
            return false;
        }
        if (isFighting)
        {
			return false;
		}
        if (isTakingDown)
        {
            return false;
        }
        if (isMoving)
		{
			return false;
		}
		//移動先のオブジェクトを特定する
		if (ContactEventCheck(px, py))
		{
			// An opposing unit on the target cell turns the move into an attack that costs one
			// action without moving.
			Finish(1); 
			return true;
		}
		//移動先が障害物がないか判定
		if (isAbleMove(px, py)) 
		{
			Move(px, py, true);
			Finish(1);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Box-casts at the reserved cell on the Item layer: an Item there is picked up, and an object
	/// tagged Exit sends the game to the next stage. Every path returns false.
	/// </summary>
	public bool CheckUnderFoot() {
		int layermask = 1 << LayerMask.NameToLayer("Item");
		RaycastHit2D c = Physics2D.BoxCast(prevMovePos, new Vector2(0.5f, 0.5f), 0, Vector2.zero, 0, layermask);
		if (c.transform != null) {
			Item item = c.transform.gameObject.GetComponent<Item>();
			if (item != null) {
				item.PickUp(this);
			}
			if (c.transform.tag == "Exit") {
				GameManager.GotoNextStage();
			}
		}
		return false;
	}

	//戦闘開始か調べる
	bool ContactEventCheck(float px, float py)
	{
		GameObject hitObj = SearchBlockObj(px, py);		
		if (hitObj != null)
		{
			Unit target = hitObj.GetComponent<Unit>();
			if (target != null)
			{
				if (target.Party != this.Party)	
				{
					Attack(target);
					return true;
				}
			}
		}
		return false;
	}	

	GameObject SearchBlockObj(float px, float py) {
		Vector2 p2 = new Vector2(px, py);
		int layermask = 1 << LayerMask.NameToLayer("blockingLayer");
		// A zero-distance cast tests only the 0.2-unit square at the point itself.
		RaycastHit2D a = Physics2D.BoxCast(p2, new Vector2(0.2f, 0.2f), 0, Vector2.zero, 0, layermask);
		if (a.transform != null) {
			return a.transform.gameObject;
		}
		else {
			// With no obstacle found, a living unit whose reserved cell equals the point also
			// blocks it, which catches units still animating toward that cell.
			foreach (var unit in UnitManager.unitList) {
				if (!unit.isAlive) continue;
				if (unit.prevMovePos == p2) {
					Debug.Log(unit + "の予約座標ポイント");
					return unit.gameObject;
				}
			}
		}
		return null;
	}

	bool isAbleMove(float px, float py)
	{
		GameObject hitObj = SearchBlockObj(px, py);
		if (hitObj != null) { 
			return false;
		}
		
		// "×" and null tiles never pass, "水" tiles turn away Walk units, and "空" tiles admit only
		// Sky units.
		var tile = Terrain2D.GetTileType(px, py);
		if (tile == "×")
		{
			return false;
		}
		if (tile == "水" && TYPE == uType.Walk)
		{
			return false;
		}
		if (tile == "空" && TYPE != uType.Sky)
		{
			return false;
		}
		if (tile == null) {
			return false;
		}
		return true;
	}

	public void Move(Vector2 end, bool anime = true) {
		Move(end.x, end.y, anime);
    }
	public void Move(float px, float py, bool anime = true)
	{
		// The reservation is written first, even when an animation is already running and no new
		// one starts.
		prevMovePos = new Vector2(px, py);
		if (anime)
		{
			if (!isMoving)
			{
				// The coroutine is kept so the non-animated branch can stop it before snapping.
				StartCoroutine(moveRoutine = MoveAnimation(px, py, 0.2f));
			}
		}
		else
		{
			if (isMoving)
			{
				StopCoroutine(moveRoutine);
				isMoving = false;
			}
			transform.position = new Vector2(px, py);
		}
	}

	//移動コルーチン
	IEnumerator MoveAnimation(float px, float py, float time = 0.2f)
	{
		isMoving = true;
		
		Vector3 end = new Vector3(px, py);		
		float mx = transform.position.x;
		float my = transform.position.y;
		float dx = px - mx;
		float dy = py - my;
		// Facing follows the sign of the horizontal step: leftward sets ScaleX to 1, rightward to
		// -1, and a purely vertical step keeps the current facing.
		if (dx < 0)  ScaleX = 1.0f;
		if (dx > 0) ScaleX = -1.0f; 
		float currentTime = 0;

		while (currentTime <= time)
		{
			currentTime += Time.deltaTime;
			// Linear interpolation that can overshoot on the last frame: with 0.06 s frames, time
			// reaches 0.24 and the ratio 1.2. The position is then snapped to the exact target
			// after the loop.
			transform.position = new Vector2(mx + dx * (currentTime / time), my + dy * (currentTime / time));
			yield return null;
		}
		
		transform.position = new Vector2(px, py);
		Debug.Log(transform.position);
		isMoving = false; 
	}

	public bool isInsideRange(Unit target)
	{
		if (!isAlive)
		{
			return false;
		}
		// Measured from this unit's current position to the target's reserved cell.
		Vector2 s = this.transform.position;
		Vector2 e = target.prevMovePos;
		int range = 1; //攻撃可能範囲
		float dx = Mathf.Abs(s.x-e.x);
		float dy = Mathf.Abs(s.y-e.y);
		// On whole cells this accepts all eight neighbours: dx 1, dy 1 and dx 1, dy 0 pass, while
		// dx 2, dy 0 fails the range test.
		if (dx < float.Epsilon || dy < float.Epsilon || dx - dy < float.Epsilon)
		{
			if (Mathf.Max(dx, dy) <= range)
			{
				return true;
			}
		}
		return false;
	}

	public void Attack(Unit target)
	{
		if (!isAlive)
		{
			return;
		}
		Vector3 s = transform.position;
		Vector3 e = target.prevMovePos;
		
		//方向 ステップ数
		Vector3 angle = e - s; 
		// The two layer bits are distinct, so adding them equals combining them.
		int layermask = (1 << LayerMask.NameToLayer("blockingLayer"))
				      + (1 << LayerMask.NameToLayer("Unit"));

		float ck_x = 0; 
		float ck_y = 0;
		// The step is the sign of each axis, e.g. a target at (+3, -1) gives step (1, -1).
		if (angle.x > 0) { ck_x = +1; }
		else if (angle.x < 0) { ck_x = -1; }
		if (angle.y > 0) { ck_y = +1; }
		else if (angle.y < 0) { ck_y = -1; }
		Vector3 step = new Vector2(ck_x, ck_y);
		
		// Walks up to five cells from the attacker, box-casting just under one cell at each. The
		// first collider found ends the search, and only a Unit hit starts an attack, with fixed
		// damage 10 and possibly on a unit other than target.
		for (int i = 0; i < 5; i++) {
			s = s + step; 
			RaycastHit2D c = Physics2D.BoxCast(s, new Vector2(0.98f, 0.98f), 0, Vector2.zero, 0, layermask);
			if (c.transform != null)
			{
				Unit hitUnit = c.transform.gameObject.GetComponent<Unit>();
				if (hitUnit != null) {
					//当たりがUnitだったら…
					Debug.Log(hitUnit);
					StartCoroutine(AttackAnimation(hitUnit, 10));
				}
				break;
			}
		}

	}
	IEnumerator AttackAnimation(Unit target, int damage)
	{
		// Blocks MovePlayer for all units until the lunge and message delay finish; the attacker's
		// own collider is off for that time.
		isFighting = true;

		GetBoxCollider.enabled = false;
		
		float time = 0.1f;
		float mx = transform.position.x;
		float my = transform.position.y;
		float aim = Util.GetAim(gameObject, target.gameObject);
		// Lunges half a cell toward the target over 0.1 s, then snaps back to the start.
		float dx = Util.Cos(aim) * 0.5f;
		float dy = Util.Sin(aim) * 0.5f;
		if (dx < 0) ScaleX = 1.0f;
		if (dx > 0) ScaleX = -1.0f;
		float currentTime = 0;

		//移動
		while (currentTime <= time)
		{
			currentTime += Time.deltaTime;
			transform.position = new Vector2(mx + dx * (currentTime / time), my + dy * (currentTime / time));
			yield return null;
		}
		transform.position = new Vector2(mx, my);

		//攻撃判定
		bool ishit = Random.Range(0, 16) > 0;
		if (ishit)
		{
			Effect.Play("打撃", target.X, target.Y, 1, 0);
			Message.Exec(target.NickName + " に " + damage + " の ダメージ！", -1);
			target.Damage(damage);
		}
		else
		{
			Sound.PlaySE("miss", -1);
			Message.Exec("からぶりー", -1);
		}
        
		yield return new WaitForSeconds(0.5f);
		GetBoxCollider.enabled = true;
		isFighting = false;
	}


	public void EnemyMove(Unit target)
	{
        if (!isAlive)
        {
            return;
        }
        Vector2 e = target.prevMovePos; 
		Vector2 s = transform.position;
		// An adjacent target means no move and no action spent.
		if (isInsideRange(target))
		{
			return;
		}

		//次の行動(動けない場合は変更)
		int regX = 0;
		int regY = 0;
		//①自身と同じY軸にいる なら X軸のプラスマイナスを考えない
		if (Mathf.Abs(e.x - s.x) < float.Epsilon)
		{
			regY = (e.y > s.y) ? +1 : -1;
			if (!isAbleMove(s.x + regX, s.y + regY)) {
				regX = +1;
				if (!isAbleMove(s.x + regX, s.y + regY)) {
					regX = -1;
					if (!isAbleMove(s.x + regX, s.y + regY)) {
						regX = 0;
						regY = 0;
					}
				}
			}
		}
		//②自身と同じX軸にいる なら Y軸のプラスマイナスを考えない
		if (Mathf.Abs(e.y - s.y) < float.Epsilon && regX == 0 && regY == 0)
		{
			// Same row, tried only if nothing was chosen yet: steps horizontally, then tries the
			// diagonals with y +1 and -1.
			regX = (e.x > s.x) ? +1 : -1;
			if (!isAbleMove(s.x + regX, s.y + regY)) {
				regY = +1;
				if (!isAbleMove(s.x + regX, s.y + regY)) {
					regY = -1;
					if (!isAbleMove(s.x + regX, s.y + regY)) {
						regX = 0;
						regY = 0;
					}
				}
			}
		}
		//③斜め方向への移動 ここまでの条件に当てはまらない場合は、斜め移動
		if (regX == 0 && regY == 0)
		{
			// Otherwise the diagonal is tried first, then the axis with the larger gap, then the
			// other; from (0,0) toward (3,1) that order is (1,1), (1,0), (0,1).
			regX = (e.x > s.x) ? +1 : -1;
			regY = (e.y > s.y) ? +1 : -1;
			//斜め移動できないときは
			if (!isAbleMove(s.x + regX, s.y + regY))
			{
				regX = 0; regY = 0;
				//近づく度合いが大きいほう
				if (Mathf.Abs(e.x - s.x) > Mathf.Abs(e.y - s.y))
				{
					regX = (e.x > s.x) ? +1 : -1;
					if (!isAbleMove(s.x + regX, s.y + regY))
					{
						regX = 0; regY = 0;
						regY = (e.y > s.y) ? +1 : -1;
						if (!isAbleMove(s.x + regX, s.y + regY))
						{
							regX = 0; regY = 0;
						}
					}
				}
				//近づく度合いが小さいほう
				else
				{
					regY = (e.y > s.y) ? +1 : -1;
					if (!isAbleMove(s.x + regX, s.y + regY))
					{
						regX = 0; regY = 0;
						regX = (e.x > s.x) ? +1 : -1;
						if (!isAbleMove(s.x + regX, s.y + regY))
						{
							regX = 0; regY = 0;
						}
					}
				}
			}

		}
		// Runs even when every option was blocked: the unit moves zero cells and still spends the
		// action.
		Move(s.x+regX, s.y+regY);
		Finish(1);
	}

	public void EnemyAttack(Unit target)
	{
        if (!isAlive)
        {
            return;
        }
        // The action is spent whether or not Attack found a unit.
        Attack(target);
		Finish(1);
	}
}
