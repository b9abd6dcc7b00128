/*
 * Drives a game sprite through named actions whose timing and collision volumes come from
 * GDataBase. Start finds each action's GCollider children and keys them as action name, dash,
 * collision name; each update then advances the action clock, toggles those colliders inside their
 * time windows, counts repeat plays and raises actionEnd. Collision reports pass through a
 * cooldown list so the same pairing is reported once per cooldown, forces are queued and handed to
 * the rigidbody in FixedUpdate, and moveTo walks the object to a destination. Subclasses react
 * through the protected virtual hooks, and the static pause flag halts updates for every instance.
 */
using UnityEngine;
using System.Collections;

public class GSprite : MonoBehaviour
{
	// -- 常數定義
	private const string DASH = "-";				// 符號連接線
	
	// -- 靜態常數
	private static bool isSpritePause = false;		// 是否暫停精靈運作
	
	// -- 資料緩衝
	public string spriteName;						// 精靈方案名稱
	public string detectTag;						// 會被感知到的物件Tag
	
	private Transform transformCache;				// 本身的物件
	
	private int classType;							// 精靈類別
	private string currentAction;					// 當前動作名稱
	
	private ActionPlayer actionPlayer;				// 動作播放器
	private int playTimes;							// 設計播放次數
	private int playTimesCount;						// 計算播放次數
	/// <summary>
	/// Multiplies elapsed time for the action clock and cooldowns and is passed to the action
	/// player as playback speed; Awake sets it to 1.
	/// </summary>
	private float playSpeedAccel;					// 播放速度設定
	
	private float actionTimeCount;					// 動作執行進度計時
	
	private ArrayList cooldownList;					// 碰撞冷卻陣列
	
	private SpriteOperator spriteOperator;			// 操作器
	
	// -- 移動位置處理
	private bool isMovingTo;						// 是否移動執行中
	private Vector3 moveDistance;					// 移動距離
	private float moveSpeed;						// 移動速度
	
	// -- 碰撞管理器
	private Hashtable colliderTable;				// 碰撞面哈希表
	
	// -- 物理處理
	private Vector3 forceStamp;						// 空間物理累加力
	/// <summary>
	/// Both stamps gather forces between physics steps and are emptied in FixedUpdate.
	/// </summary>
	private Vector3 forceRelativeStamp;				// 相對物理累加力
	
	// 取得此物件Transform
	public Transform trans()
	{
		// Fetches the transform once and reuses it afterwards.
		if (this.transformCache == null)
		{
			this.transformCache = this.transform;
		}
		
		return this.transformCache;
	}
	
	// 設置動作播放器
	public void setActionPlayer(ActionPlayer actionPlayer)
	{
		this.actionPlayer = actionPlayer;
	}
	
	// 設置精靈類別
	public void setClassType(int classType)
	{
		this.classType = classType;
	}
	
	// 取得精靈類別
	public int getClassType()
	{
		return this.classType;
	}
	
	// 設置操作器
	public void setOperator(SpriteOperator spriteOperator)
	{
		this.spriteOperator = spriteOperator;
	}
	
	// 取得操作器
	public SpriteOperator getOperator()
	{
		return this.spriteOperator;
	}
	
	// 暫停所有精靈工作
	public static void PauseSprite()
	{
		GSprite.isSpritePause = true;
	}
	
	// 恢復所有精靈繼續工作
	public static void ResumeSprite()
	{
		GSprite.isSpritePause = false;
	}
	
	// 取得當前執行動作名稱
	public string getCurrentAction()
	{
		return this.currentAction;
	}
	
	// 取得當前執行動作的進度時間
	public float getCurrentActionTime()
	{
		return this.actionTimeCount;
	}
	
	// 設置動作播放速度
	public void setActionAccel(float accel)
	{
		playSpeedAccel = accel;
		// Negative speeds clamp to zero, which freezes the action clock and cooldowns.
		if (playSpeedAccel < 0) { playSpeedAccel = 0; }
	}
	
	// 取得動作播放速度
	public float getActionAccel()
	{
		return playSpeedAccel;
	}
	
	// 取得動作的持續間
	public float getActionContinuedTime(string actionName)
	{
		float time = 0;
		// The database duration wins; when it is missing or zero or less, the action player's
		// animation length is used, and with neither the result is 0.
		if (GDataBase.containsAction(this.spriteName, actionName))
		{
			time = GDataBase.getAction(this.spriteName, actionName).actionContinuedTime;
		}
		if (time <= 0 && this.actionPlayer != null)
		{
			time = this.actionPlayer.getActionAnimationTime(actionName);
		}
		return time;
	}
	
	// -- 變更動作
	public void changeAction(string actionName, int times)
	{
		// stop odd action collider
		GDataBase.Action odd = GDataBase.getAction(this.spriteName, this.currentAction);
		// Reads colliderTable, which Start builds, so an action with collisions can only be
		// changed after Start; the colliders of the action being left are switched off first.
		GDataBase.Collision[] collisions;
		if (odd != null)
		{
			collisions = odd.collisions;
			for (int i=0;i<collisions.Length;i++)
			{
				GCollider collider = (GCollider)colliderTable[odd.actionName + DASH + collisions[i].collisionName];
				collider.gameObject.SetActive(false);
			}
		}
		
		// set current action
		this.currentAction = actionName;
		GDataBase.Action currentAction = GDataBase.getAction(this.spriteName, this.currentAction);
		if (currentAction != null)
		{
			collisions = currentAction.collisions;
			for (int i=0;i<collisions.Length;i++)
			{
				// Collisions that start at time zero or earlier are switched on at once so they
				// are live before the next update.
				if (collisions[i].collideStartTime <= 0)
				{
					GCollider collider = (GCollider)colliderTable[currentAction.actionName + DASH + collisions[i].collisionName];
					collider.gameObject.SetActive(true);
					collider.masterSprite = this;
					collider.actionName = currentAction.actionName;
					collider.collisionName = collisions[i].collisionName;
				}
			}
		}
		
		// clear cooldown
		this.clearCoolDown();
		
		// reset timer
		this.actionTimeCount = 0;
		
		// set play action
		this.playTimes = times;
		this.playTimesCount = 0;
		// A times value above zero plays once per pass and counts passes; zero or less loops, and
		// actionEnd is then never raised.
		if (actionPlayer != null)
		{
			if (playTimes > 0)
				actionPlayer.playActionOnce(actionName, this.playSpeedAccel);
			else
				actionPlayer.playActionLoop(actionName, this.playSpeedAccel);
		}
	}
	
	// -- 清除冷卻時間列表
	public void clearCoolDown()
	{
		// Returns each entry to the shared pool before emptying the list, so cooldowns do not
		// survive an action change.
		for (int i=0; i<cooldownList.Count; i++)
		{
			recycleCoolDown((CoolDown)cooldownList[i]);
		}
		cooldownList.Clear();
	}
	
	// -- 設置推力
	public void setForce(float fx, float fy, float fz)
	{
		// Writes the velocity directly, unlike addForce, which waits for the next physics step.
		if (this.rigidbody != null)
		{
			this.rigidbody.velocity = new Vector3(fx, fy, fz);
		}
	}
	
	// -- 取得推力
	public Vector3 getForce()
	{
		if (this.rigidbody != null)
		{
			return this.rigidbody.velocity;
		}
		return Vector3.zero;
	}
	
	// -- 增加推力
	public void addForce(float fx, float fy, float fz)
	{
		this.addForce(new Vector3(fx, fy, fz));
	}
	public void addForce(Vector3 force)
	{
		// Several calls before one physics step add up into a single AddForce.
		this.forceStamp += force;
	}
	
	// -- 增加相對推力
	public void addRelativeForce(float fx, float fy, float fz)
	{
		this.addRelativeForce(new Vector3(fx, fy, fz));
	}
	public void addRelativeForce(Vector3 force)
	{
		this.forceRelativeStamp += force;
	}
	
	// -- 直接移動
	public void move(float sx, float sy, float sz)
	{
		this.move(new Vector3(sx, sy, sz));
	}
	public void move(Vector3 speed)
	{
		// An immediate step: speed is per second and scaled by this frame's deltaTime.
		this.transform.position += speed * Time.deltaTime;
	}
	
	// -- 設置指定座標
	public void moveTo(float px, float py, float pz, float speed)
	{
		this.moveTo(new Vector3(px, py, pz), speed);
	}
	
	public void moveTo(Vector3 destination, float speed)
	{
		// Stores the remaining offset rather than the destination, so the object travels this
		// fixed offset even if something else moves it meanwhile.
		this.moveDistance = destination - transform.position;
		this.moveSpeed = speed;
		this.isMovingTo = true;
	}
	
	// -- 停止指定座標的設置
	public void stopMoveTo()
	{
		this.isMovingTo = false;
	}
	
	///////////////////////////////////////////////// 改寫系統邏輯 ///////////////////////////////////////////
	
	// -- 精靈建立設定
	protected virtual void onSpriteAwake()
	{
	}
	
	// -- 精靈啟動設定
	protected virtual void onSpriteStart()
	{
	}
	
	// -- 精靈更新設定
	protected virtual void onSpriteUpdate()
	{
	}
	
	// -- 移動抵達設定
	protected virtual void onMoveArrived()
	{
	}
	
	// -- 通知動作結束
	protected virtual void actionEnd(string actionName)
	{
	}
	
	// -- 碰撞反應
	protected virtual void onCollide(GSprite target, string collideTypeA, string collideTypeB)
	{
	}
	
	// -- Unity原生碰撞反應
	protected virtual void onCollideNative(Collider self, Collider other)
	{
	}
	
	///////////////////////////////////////////////// 系統工作 ///////////////////////////////////////////////
	
	// -- 精靈資料封裝
	private class CoolDown
	{
		public GSprite target;
		public string collideTypeA;
		public string collideTypeB;
		public float cooldownTime;
		
		public CoolDown()
		{
			
		}
		
		public void clear()
		{
			target = null;
			collideTypeA = collideTypeB = null;
		}
	}
	/// <summary>
	/// One pool shared by every sprite, so CoolDown objects are reused across instances instead of
	/// allocated per collision.
	/// </summary>
	private static Stack cooldownPool = new Stack();
	private static CoolDown getCoolDown()
	{
		if (cooldownPool.Count > 0)
		{
			return (CoolDown)cooldownPool.Pop();
		}
		return new CoolDown();
	}
	private static void recycleCoolDown(CoolDown cd)
	{
		cooldownPool.Push(cd);
	}
	
	// 開始事件
	void Awake() 
	{
		this.playTimes = 0;
		this.playTimesCount = 0;
		this.playSpeedAccel = 1;
		
		this.isMovingTo = false;
		
		this.cooldownList = new ArrayList();
		
		// Subclass setup runs after the defaults above are in place.
		this.onSpriteAwake();
	}
	
	// 初始化事件
	void Start() 
	{
		colliderTable = new Hashtable();
		GDataBase.Action[] actions = GDataBase.getActions(spriteName);
		if (actions != null)
		{
			for (int i=0;i<actions.Length;i++)
			{
				GDataBase.Collision[] collisions = actions[i].collisions;
				for (int j=0;j<collisions.Length;j++)
				{
					// Each collision's colliderPath is looked up below this object; every collider
					// starts inactive until its action's time window opens.
					Transform child = this.transform.Find(collisions[j].colliderPath);
					if (child == null)
					{
						Debug.Log("NO GCollider: "+collisions[j].colliderPath);
					}
					GCollider collider = child.GetComponent<GCollider>(); 
					collider.gameObject.SetActive(false);
					
					// Hashtable.Add throws on a repeated key, so each action and collision name
					// pair must be unique.
					colliderTable.Add(actions[i].actionName + DASH + collisions[j].collisionName, collider);
				}
			}
		}
		
		this.onSpriteStart();
	}
	
	// 更新事件
	void Update()
	{
		if (!isSpritePause)
		{
			this.spriteUpdate();
		}
	}
	
	// 精靈更新
	private void spriteUpdate() 
	{
		if (this.spriteOperator != null)
		{
			// The operator runs first each frame, so anything it changes, such as the current
			// action, applies within this same update.
			this.spriteOperator.operate(this);
		}
		
		// Action timing and colliders advance only while the database exists and contains the
		// current action.
		if (this.currentAction != null && GDataBase.IsDatabaseExist() && GDataBase.containsAction(this.spriteName, this.currentAction))
		{
			// -- 冷卻時間處理
			for (int i=0; i<cooldownList.Count; i++)
			{
				CoolDown cd = (CoolDown)cooldownList[i];
				cd.cooldownTime -= Time.deltaTime * this.getActionAccel();
				if (cd.cooldownTime <= 0)
				{
					cd.clear();
					recycleCoolDown(cd);
					cooldownList.RemoveAt(i);
					// Steps the index back after removal so the entry that slid into this slot is
					// not skipped.
					i--;
				}
			}
			
			// -- 動作時間過程更新
			this.actionTimeCount += Time.deltaTime * this.getActionAccel();
			
			// -- 處理動作時間結束
			float continuedTime = this.getActionContinuedTime(this.currentAction);
			// Example with times 2: the first end resets the timer and replays. The second end
			// raises actionEnd once, then the count stays at 2 and the time holds at the end.
			// Without an actionPlayer the passes are timed the same way.
			if (this.playTimes > 0 && this.actionTimeCount >= continuedTime)
			{
				this.actionTimeCount = continuedTime;
				
				if (this.playTimesCount < this.playTimes)
				{
					this.playTimesCount++;
					
					if (this.playTimesCount < this.playTimes)
					{
						// play next time
						this.actionTimeCount = 0;
						
						if (this.actionPlayer != null) this.actionPlayer.playActionOnce(this.currentAction, this.playSpeedAccel);
					}
					else
					{
						this.actionEnd(this.currentAction);
					}
				}
			}
			
			// -- 執行時間重疊偵測
			GDataBase.Action currentAction = GDataBase.getAction(this.spriteName, this.currentAction);
			if (currentAction != null)
			{
				GDataBase.Collision[] collisions = currentAction.collisions;
				for (int i=0;i<collisions.Length;i++)
				{
					// A window end of zero or less keeps it open. Example: start 0.2 and end 0.5
					// make the collider active at time 0.3 and inactive at 0.6.
					bool overStart = (this.actionTimeCount >= collisions[i].collideStartTime);
					bool overEnd = ((collisions[i].collideEndTime > 0) ? (this.actionTimeCount <= collisions[i].collideEndTime) : true);

					GCollider collider = (GCollider)colliderTable[currentAction.actionName + DASH + collisions[i].collisionName];
					if (overStart && overEnd)
					{
						collider.gameObject.SetActive(true);
						collider.masterSprite = this;
						collider.actionName = currentAction.actionName;
						collider.collisionName = collisions[i].collisionName;
					}
					else
					{
						collider.gameObject.SetActive(false);						
					}
				}
			}
		}
			
		// -- 移動執行
		if (this.isMovingTo)
		{	
			// MoveTowards caps the step at the remaining offset and returns it exactly when close
			// enough, so the offset reaches zero and arrival fires once; a speed of zero never
			// arrives.
			Vector3 moveAmount = Vector3.MoveTowards(Vector3.zero, this.moveDistance, this.moveSpeed * Time.deltaTime);
			this.trans().position += moveAmount;
			this.moveDistance -= moveAmount;

			if (this.moveDistance == Vector3.zero)
			{
				this.isMovingTo = false;
				this.onMoveArrived();
			}
		}
		else
		{
			this.trans().position += Vector3.zero;
		}
		
		// 精靈更新設定
		this.onSpriteUpdate();
	}
	
	// -- 動作播放器
	public interface ActionPlayer
	{
		/// <summary>
		/// Used to start playback and, through getActionAnimationTime, as the fallback action
		/// duration.
		/// </summary>
		void playActionOnce(string actionName, float playSpeed);
		void playActionLoop(string actionName, float playSpeed);
		float getActionAnimationTime(string actionName);
	}
	
	// -- 經過這個更新中每個偵測碰撞表面
	public interface SpriteOperator
	{
		void operate(GSprite sprite);
	}
	
	// -- 固定物理更新
	void FixedUpdate()
	{
		// Returning here skips the reset below, so forces queued during a pause are applied in the
		// first step after resuming.
		if (isSpritePause)
		{
			return;
		}
		
		if (this.rigidbody != null)
		{
			if (this.forceStamp != Vector3.zero)
			{
				this.rigidbody.AddForce(this.forceStamp);
			}
			if (this.forceRelativeStamp != Vector3.zero)
			{
				this.rigidbody.AddRelativeForce(this.forceRelativeStamp);
			}
		}
		// The stamps are emptied after every unpaused step, even without a rigidbody.
		this.forceStamp = Vector3.zero;
		this.forceRelativeStamp = Vector3.zero;
	}
	
	// -- 通知碰撞
	public void notifyCollision(GCollider self, GCollider other)
	{
		GSprite targetSprite = other.masterSprite;
		
		// 查詢相同設定
		GDataBase.Collision currentCollider = GDataBase.getCollision(this.spriteName, self.actionName, self.collisionName);
		string collideTypeA = self.collisionName;
		string collideTypeB = other.collisionName;
		
		// A cooldown blocks this report when it holds the same pair of collision names and either
		// the same target sprite or, for a singleCollide collision, any target.
		foreach (CoolDown cd in cooldownList)
		{
			if (cd.target == targetSprite || currentCollider.singleCollide)
			{
				if (cd.collideTypeA == collideTypeA && cd.collideTypeB == collideTypeB)
				{
					return;
				}
			}
		}
		CoolDown newCD = getCoolDown();
		newCD.target = targetSprite;
		newCD.collideTypeA = collideTypeA;
		newCD.collideTypeB = collideTypeB;
		// The cooldown lasts the collision's coolDown counted in accelerated action time;
		// onCollide runs only after the entry is stored.
		newCD.cooldownTime = currentCollider.coolDown;
		cooldownList.Add(newCD);
		
		this.onCollide(targetSprite, collideTypeA, collideTypeB);
	}
	
	// -- Unity原生碰撞
	public virtual void notifyCollisionNative(Collider self, Collider other)
	{
		this.onCollideNative(self, other);
	}
}
