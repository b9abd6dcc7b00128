/*
 * Keeps a list of sprites inside a trigger sphere whose detectTag matches one of detectTargetTags,
 * adding them on trigger enter and removing them on exit. Destroyed sprites are purged every
 * Update, and getTargetAtNear sorts the list by distance before indexing it.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
public class GSpriteDetector : MonoBehaviour 
{
	public string[] detectTargetTags;					// 追蹤的標籤陣列
	private ArrayList spriteList;						// 精靈陣列
	
	void Awake()
	{
		// 初始化陣列
		spriteList = new ArrayList();
		
		// 處理觸發範圍外徑
		this.setDetectRange((this.collider as SphereCollider).radius);
	}
	
	// -- 設置啟用
	public void setActive(bool isActive)
	{
		this.gameObject.SetActive(isActive);
		// Drops every tracked sprite whenever the object is switched on or off.
		spriteList.Clear();
	}
	
	// -- 設置偵測距離
	public void setDetectRange(float range)
	{
		(this.collider as SphereCollider).radius = range;
	}
	
	// -- 取得目標個數
	public int getTargetCount()
	{
		return this.spriteList.Count;
	}
	
	// -- 取得目標
	public GSprite getTarget(int index)
	{
		// Indices follow entry order unless getTargetAtNear has sorted the list.
		if (index >= spriteList.Count) { return null; }
		return (GSprite)spriteList[index];
	}
	
	// -- 依照優先權取得觀標
	public GSprite getTargetAtNear(int priority = 0)
	{
		this.sortList();
		if (priority < 0 || priority >= spriteList.Count) { return null; }
		return (GSprite)spriteList[priority];
	}
	
	// -- 陣列排序
	private void sortList()
	{
		this.removeNull();
		// A bubble sort by distance from this object, nearest first; each swap moves the nearer
		// sprite one slot forward by removing and reinserting it.
		for (int i=spriteList.Count - 1; i>0; i--)
			for (int j=0; j<i; j++)
			{
				GSprite current = (GSprite)spriteList[j];
				GSprite next = (GSprite)spriteList[j+1];
				float distanceA = Vector3.Distance(current.trans().position, this.transform.position);
				float distanceB = Vector3.Distance(next.trans().position, this.transform.position);

				if (distanceA > distanceB)
				{
					spriteList.RemoveAt(j+1);
					spriteList.Insert(j, next);
				}
			}
	}
	
	// -- 移除空值
	private void removeNull()
	{
		for (int i=0;i<spriteList.Count;i++)
		{
			// The cast makes the comparison use Unity's null check, which also matches destroyed
			// sprites.
			if ((UnityEngine.Object)spriteList[i] == null)
			{
				spriteList.RemoveAt(i);
				i--;
			}
		}
	}
	
	// 更新事件
	void Update() 
	{
		this.removeNull();
	}

	// -- 觸發進入事件
	void OnTriggerEnter(Collider other)
	{
		GSprite targetSprite = other.GetComponent<GSprite>();
		// The Contains check keeps a sprite with several colliders from being listed twice.
		if (targetSprite != null && !spriteList.Contains(targetSprite))
		{
			bool doDetect = false;
			for (int i=0; i<detectTargetTags.Length; i++)
			{
				if (targetSprite.detectTag == detectTargetTags[i])
				{
					doDetect = true;
					break;
				}
			}
			if (doDetect)
			{
				spriteList.Add(targetSprite);
			}
		}
	}
	
	// -- 觸發離開事件
	void OnTriggerExit(Collider other) 
	{
		GSprite targetSprite = other.GetComponent<GSprite>();
		if (targetSprite != null)
		{
			// Removes regardless of tag; a sprite not in the list is left as is.
			spriteList.Remove(targetSprite);
		}
	}
}
