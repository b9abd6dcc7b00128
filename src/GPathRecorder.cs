/*
 * Records an object's route as evenly spaced points, each with a blended Euler rotation, and
 * returns the pose at any distance or fraction along it. startRecordPath seeds both lists with the
 * current pose, and Update appends at most one sample per frame once the object is
 * pathAccuracyLength from the last one. Queries treat the live position and rotation as the
 * route's end. The two lists grow together, so index i in each is the same sample.
 */
using UnityEngine;
using System.Collections;

public class GPathRecorder : MonoBehaviour 
{
	// -- 路徑紀錄計時器
	
	public float pathAccuracyLength = 0.1f;
	
	// -- 物件暫存
	private Transform myTransform;								// 物件參考
	
	// -- 路徑紀錄列表
	private bool isRecordPath = false;							// 是否記錄路徑
	private ArrayList pathPointList;							// 路徑座標陣列
	private ArrayList pathAngleList;							// 路徑角度陣列
	
	void Start()
	{
		myTransform = this.transform;	// 取出Transform原件
		
		// -- 初始化路徑
		isRecordPath = false;
		// The lists are created here, so startRecordPath must not be called before Start has run.
		pathPointList = new ArrayList();
		pathAngleList = new ArrayList();
	}
	
	void Update()
	{
		if (isRecordPath == true)
		{
			// 檢查座標長度
			Vector3 lastPoint = (Vector3)pathPointList[pathPointList.Count - 1];
			float distance = Vector3.Distance(lastPoint, myTransform.position);
			// A spacing of zero or less adds no samples. Each new sample sits exactly
			// pathAccuracyLength past the last one: with spacing 0.1, the last sample at x=0 and
			// the object at x=0.25, this frame adds x=0.1 and the next frame adds x=0.2.
			if (pathAccuracyLength > 0.0f && distance >= pathAccuracyLength)
			{
				pathPointList.Add(Vector3.MoveTowards(lastPoint, myTransform.position, pathAccuracyLength));
				
				Vector3 lastAngle = (Vector3)pathAngleList[pathAngleList.Count - 1];
				// The rotation is blended by the share of the gap the new point covers, 0.1/0.25 =
				// 0.4 in the example above; LerpAngle takes the short way around 360 degrees.
				float percent = (distance == 0.0f) ? 0.0f : pathAccuracyLength / distance;
				pathAngleList.Add(new Vector3(Mathf.LerpAngle(lastAngle.x, myTransform.eulerAngles.x, percent),
											  Mathf.LerpAngle(lastAngle.y, myTransform.eulerAngles.y, percent),
											  Mathf.LerpAngle(lastAngle.z, myTransform.eulerAngles.z, percent)));
			}
		}
	}
	
	// -- 開始紀錄路徑
	public void startRecordPath()
	{
		// Clearing first makes each recording start from the current pose, and the start sample
		// gives Update a last entry to read.
		this.endRecordAndClearPath();
		
		isRecordPath = true;
		pathPointList.Add(myTransform.position);
		pathAngleList.Add(myTransform.eulerAngles);
	}
	
	// -- 結束紀錄路徑
	public void endRecordAndClearPath()
	{
		isRecordPath = false;
		pathPointList.Clear();
		pathAngleList.Clear();
	}
	
	// -- 取得路徑線性座標
	public Vector3 getLerpPoint(float t)
	{
		if (pathPointList.Count <= 0) { return Vector3.zero; }
		
		if (t < 0) { t = 0; }
		else if (t > 1) { t = 1; }
		
		float distance = 0;
		for (int i=0; i<pathPointList.Count; i++)
		{
			if (i+1 >= pathPointList.Count)
				distance += Vector3.Distance((Vector3)pathPointList[i], myTransform.position);
			else
				distance += Vector3.Distance((Vector3)pathPointList[i], (Vector3)pathPointList[i+1]);
		}
		
		// Example: samples at x=0 and x=1 with the object at x=1.5 give length 1.5, so t=0.5 asks
		// for distance 0.75 and lands at x=0.75.
		return this.getMoveTowardsPoint(distance * t);
	}
	// -- 取得路徑前進座標
	public Vector3 getMoveTowardsPoint(float distance)
	{
		if (pathPointList.Count <= 0) { return Vector3.zero; }
		
		if (distance < 0) { distance = 0; }
		// Subtracts each segment's length until the remaining distance fits inside one; a distance
		// past the whole route returns the live position.
		for (int i=0; i<pathPointList.Count; i++)
		{
			Vector3 current = (Vector3)pathPointList[i], target;
			if (i+1 >= pathPointList.Count) { target = myTransform.position; }
			else { target = (Vector3)pathPointList[i + 1]; } 
			float dist = Vector3.Distance(current, target);
			if (distance <= dist)
			{
				return Vector3.MoveTowards(current, target, distance);
			}
			distance -= dist;
		}
		return myTransform.position;
	}
	
	// -- 取得路徑線性角度
	public Vector3 getLerpAngle(float t)
	{
		if (pathAngleList.Count <= 0) { return Vector3.zero; }
		
		if (t < 0) { t = 0; }
		else if (t > 1) { t = 1; }
		
		float distance = 0;
		for (int i=0; i<pathPointList.Count; i++)
		{
			if (i+1 >= pathPointList.Count)
				distance += Vector3.Distance((Vector3)pathPointList[i], myTransform.position);
			else
				distance += Vector3.Distance((Vector3)pathPointList[i], (Vector3)pathPointList[i+1]);
		}
		
		return this.getMoveTowardsAngle(distance * t);
	}
	// -- 取得路徑前進角度
	public Vector3 getMoveTowardsAngle(float distance)
	{
		if (pathAngleList.Count <= 0) { return Vector3.zero; }
		
		if (distance < 0) { distance = 0; }
		for (int i=0; i<pathPointList.Count; i++)
		{
			Vector3 current = (Vector3)pathPointList[i], target;
			if (i+1 >= pathPointList.Count) { target = myTransform.position; }
			else { target = (Vector3)pathPointList[i + 1]; } 
			float dist = Vector3.Distance(current, target);
			// The rotation is blended between the angles stored at the two ends of the segment the
			// distance falls in, by the fraction of that segment covered; a zero-length segment
			// uses its start angle.
			if (distance <= dist)
			{
				current = (Vector3)pathAngleList[i];
				if (i+1 >= pathAngleList.Count) { target = myTransform.eulerAngles; }
				else { target = (Vector3)pathAngleList[i + 1]; }
				float percent = (dist == 0.0f) ? 0.0f : distance / dist;
				return new Vector3(Mathf.LerpAngle(current.x, target.x, percent),
								   Mathf.LerpAngle(current.y, target.y, percent),
								   Mathf.LerpAngle(current.z, target.z, percent));
			}
			distance -= dist;
		}
		return myTransform.eulerAngles;
	}

}
