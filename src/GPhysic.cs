/*
 * Moves an object each frame by three effects: a push force that decays toward zero, gravity that
 * accumulates, and an optional pull toward a target object or point. Each effect moves through the
 * CharacterController when one is present, otherwise by changing the transform position directly.
 * Being within magnetCloseRadius of the target sends magnetCloseCallback to the listener. A timed
 * decrease swaps in a temporary decay rate and restores the previous one when its time runs out.
 */
using UnityEngine;

public class GPhysic : MonoBehaviour 
{
	// -- 初始資訊
	public Vector3 startPush;									// 初始推力
	
	// -- 力場圖設定
	public Vector3 decrease;									// 衰減力
	
	public bool useGravity;										// 是否開啟重力
	public Vector3 gravityForce;								// 重力
	
	public bool useMagnet;										// 是否開啟磁鐵
	public float magnetForce;									// 磁吸力
	public GameObject magnetTarget;								// 磁吸目標
	public Vector3 magnetPoint;									// 磁吸座標
	public float magnetCloseRadius;								// 磁吸接近半徑
	public GameObject magnetCloseListener;						// 磁吸接近監聽物件
	public string magnetCloseCallback;							// 磁吸接近回呼方法
	
	// -- 物理緩衝
	private Vector3 force;										// 推力
	private Vector3 gravityCount;								// 當下重力
	private float magnetCount;									// 當下磁力
	
	// -- 物件暫存
	private CharacterController characterController;			// 物件角色控制元件參考
	
	// -- 衰減修改暫存
	private Vector3 decreaseStamp;								// 設定衰減力
	private float decreaseTempTime;								// 修改衰減時間
	/// <summary>
	/// Negative means no timed decrease is running; setDecreaseForTime starts it at zero.
	/// </summary>
	private float decreaseTempTimeCount = -1;					// 衰減修改計時器
	
	void Start()
	{
		characterController = this.GetComponent<CharacterController>();
		
		this.addForce(startPush.x, startPush.y, startPush.z);	// add start force
	}
	
	void Update()
	{
		float dt = Time.deltaTime;
		float dtsqr = Mathf.Pow(dt, 2);
		
		// calcuate force
		float fx = force.x * dt;
		float fy = force.y * dt;
		float fz = force.z * dt;
		
		// calcuate decrease
		float dx = decrease.x * dtsqr;
		float dy = decrease.y * dtsqr;
		float dz = decrease.z * dtsqr;
		
		// use physic
		fx = (fx >= 0) ? Mathf.Clamp(fx - dx, 0, fx) : Mathf.Clamp(fx + dx, fx, 0);
		// Each axis shrinks toward zero by decrease*dt² per frame without crossing zero, and the
		// force is stored back as a per-second value. Example: force.x 10, dt 0.1 and decrease.x
		// 50 give a step of 1 minus 0.5, so force.x becomes 5. A frame with zero deltaTime sets
		// the force to zero.
		force.x = (dt == 0) ? 0 : fx / dt;
		
		fy = (fy >= 0) ? Mathf.Clamp(fy - dy, 0, fy) : Mathf.Clamp(fy + dy, fy, 0);
		force.y = (dt == 0) ? 0 : fy / dt;
		
		fz = (fz >= 0) ? Mathf.Clamp(fz - dz, 0, fz) : Mathf.Clamp(fz + dz, fz, 0);
		force.z = (dt == 0) ? 0 : fz / dt;
		
		// execute force
		if (characterController != null)
		{
			characterController.Move(new Vector3(fx, fy, fz));
		}
		else
		{
			this.transform.position += new Vector3(fx, fy, fz);
		}
		
		// execute gravity
		if (useGravity)
		{
			// gravityForce is added once per frame, not scaled by time, and the running total
			// resets only through clearGravity.
			gravityCount += gravityForce;
			if (characterController != null)
			{
				characterController.Move(gravityCount * dtsqr);
			}
			else
			{
				this.transform.position += (gravityCount * dtsqr);
			}
		}
		
		// execute magnet
		if (useMagnet)
		{
			Vector3 magnetDirection = (magnetTarget != null) ? magnetTarget.transform.position : magnetPoint;
			magnetDirection = (magnetDirection - this.transform.position).normalized;
			
			// The pull grows by magnetForce every frame the magnet stays on and moves the object
			// by magnetCount*dt² along the unit direction to the target.
			magnetCount += magnetForce;
			Vector3 magnetForceValue = magnetDirection * magnetCount;
			if (characterController != null)
			{
				characterController.Move(magnetForceValue * dtsqr);
			}
			else
			{
				this.transform.position += (magnetForceValue * dtsqr);
			}
			
			// calc angle
			Vector3 currentTarget = (magnetTarget != null) ? magnetTarget.transform.position : magnetPoint;
			currentTarget = (currentTarget - this.transform.position).normalized;
			// An angle over 90 degrees between the directions before and after the step means the
			// object passed the target, so the push and magnet totals are dropped and the object
			// is moved onto the target.
			float differeceAngle = Vector3.Angle(magnetDirection, currentTarget);
			if (differeceAngle > 90)
			{
				magnetCount = 0;
				this.clearForce();
				if (characterController != null)
				{
					characterController.Move(((magnetTarget != null) ? magnetTarget.transform.position : magnetPoint) - this.transform.position);
				}
				else
				{
					this.transform.position = (magnetTarget != null) ? magnetTarget.transform.position : magnetPoint;
				}
			}
			
			// check close
			Vector3 absPoint = (magnetTarget != null) ? magnetTarget.transform.position : magnetPoint;
			// With no listener nothing is sent; otherwise the callback goes out on every frame the
			// object stays within the radius.
			if (magnetCloseListener != null && Vector3.Distance(absPoint, this.transform.position) <= magnetCloseRadius)
				magnetCloseListener.SendMessage(magnetCloseCallback, this, SendMessageOptions.DontRequireReceiver);
		}
		
		// execute decrease setting
		if (decreaseTempTimeCount >= 0)
		{
			decreaseTempTimeCount += dt;
			if (decreaseTempTimeCount >= decreaseTempTime)
			{
				// Restores the decay captured when the timed decrease began.
				this.setDecrease(decreaseStamp.x, decreaseStamp.y, decreaseStamp.z);
				decreaseTempTimeCount = -1;
			}
		}
	}
	
	// -- 設置推力
	public void setForce(float fx, float fy, float fz)
	{
		this.force = new Vector3(fx, fy, fz);
	}
	
	// -- 取得推力
	public Vector3 getForce()
	{
		return this.force;
	}
	
	// -- 疊加推力
	public void addForce(float fx, float fy, float fz)
	{
		this.force += new Vector3(fx, fy, fz);
	}
	
	// -- 設置衰減力
	public void setDecrease(float dx, float dy, float dz)
	{
		// Stored as magnitudes because Update applies the decay against the sign of each axis
		// itself.
		this.decrease = new Vector3(Mathf.Abs(dx), Mathf.Abs(dy), Mathf.Abs(dz));
	}
	
	// -- 設置限時衰減力
	public void setDecreaseForTime(float dx, float dy, float dz, float time)
	{
		// Calling this again while a timed decrease runs saves the temporary value, so that value
		// is what gets restored.
		this.decreaseStamp = this.decrease;
		this.setDecrease(dx, dy, dz);
		this.decreaseTempTime = time;
		this.decreaseTempTimeCount = 0;
	}
	
	// -- 取得衰減力
	public Vector3 getDecrease()
	{
		return this.decrease;
	}
	
	// -- 取得重力
	public Vector3 getGravity()
	{
		// Returns the accumulated gravity total, not gravityForce.
		return this.gravityCount;
	}
	
	// -- 清除推力X
	public void clearForceX()
	{
		force.x = 0;
	}
	
	// -- 清除推力Y
	public void clearForceY()
	{
		force.y = 0;
	}
	
	// -- 清除推力Z
	public void clearForceZ()
	{
		force.z = 0;
	}
	
	// -- 清除推力
	public void clearForce()
	{
		force = Vector3.zero;
	}
	
	// -- 清除重力
	public void clearGravity()
	{
		gravityCount = Vector3.zero;
	}
	
	// -- 清除磁力
	public void clearMagnet()
	{
		magnetCount = 0;
	}
}
