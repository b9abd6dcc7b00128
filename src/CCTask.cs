/*
 * Lists serializable schedules, each pairing a key, a target GameObject, an action and an auto-run
 * flag, for editing in the Inspector.
 */
using System;
using UnityEngine;

[AddComponentMenu("CocosAction/CCTask")]
public class CCTask : MonoBehaviour
{
	[Serializable]
	public class Schedule
		{
			public bool isAutoRun;
			public string key;
			public GameObject target;
			public CCAction action;
		}
	
	public Schedule[] schedules;
}
