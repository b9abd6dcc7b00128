/*
 * Holds sprite, action and collision settings and serves them through static lookups on one
 * registered instance. Awake registers the first instance, or SetDataBase installs one directly,
 * and either path runs init. init indexes the serialized arrays into two hashtables keyed by names
 * joined with a dash. Lookups go through GDB(), which logs a message when no instance is
 * registered.
 */
using UnityEngine;
using System.Collections;

public class GDataBase : MonoBehaviour {
	
	[System.Serializable]
	public class SpriteData
	{
		public string spriteName;
		public Action[] actionList;
	}
	
	[System.Serializable]
	public class Action
	{
		public string actionName;
		public float actionContinuedTime;
		public Collision[] collisions;
	}
	
	[System.Serializable]
	public class Collision
	{
		public string collisionName;
		public float collideStartTime;
		public float collideEndTime;
		public bool singleCollide;
		public float coolDown;
		public string colliderPath;
	}
	
	public SpriteData[] spriteData;
	
	private Hashtable actionTable;
	private Hashtable collisionTable;
	
	private static GDataBase dataBase = null;
	
	private const string DASH = "-";
	
	public static GDataBase GDB()
	{
		if(dataBase == null)
		{
			Debug.Log("Data base is not create! Please attach GDataBase.cs in any GameObject and set data");
		}
		
		return dataBase;
	}
	
	// Recommand to use
	// Check data base exist or not
	// If data base is not prepared, your preferences should be created before loading GSprite
	public static bool IsDatabaseExist()
	{
		return dataBase != null;
	}
	
	// <summary>
	// the user can use custom data base in code.
	// also the user can prepare several data bases
	// to switch them.
	// </summary>
	public static void SetDataBase(GDataBase customDatabase)
	{
		if(customDatabase == null)
		{
			return;
		}
		
		// Replacing the registered instance destroys the previous instance's whole GameObject,
		// unless both components live on the same object.
		if(dataBase != null && dataBase.gameObject != customDatabase.gameObject)
		{
			Destroy(dataBase.gameObject);
		}
		
		dataBase = customDatabase;
		dataBase.init();
	}
	
	/// <summary>
	/// Searches the list in order and returns the action list of the first sprite with a matching
	/// name, or null when none matches.
	/// </summary>
	public static Action[] getActions(string spriteName)
	{
		for(int i = 0; i < GDB().spriteData.Length; i ++)
		{
			if(spriteName == GDB().spriteData[i].spriteName)
			{
				return GDB().spriteData[i].actionList;
			}
		}
		
		return null;
	}
	
	public static bool containsAction(string spriteName, string actionName)
	{
		return GDB().actionTable.Contains(spriteName + DASH + actionName);
	}
	
	public static Action getAction(string spriteName, string actionName)
	{
		string key = spriteName + DASH + actionName;
		if(!GDB().actionTable.Contains(key))
		{
			return null;
		}
		
		return GDB().actionTable[key] as Action;
	}
	
	public static Collision getCollision(string spriteName, string actionName, string collisionName)
	{
		string key = spriteName + DASH + actionName + DASH + collisionName;
		if(!GDB().collisionTable.Contains(key))
		{
			return null;
		}
		
		return GDB().collisionTable[key] as Collision;
	}
	
	private void Awake()
	{
		// rewrite dataBase in C# scripts is the first priority
		if(dataBase == null)
		{
			// An instance that wakes while another is already registered is ignored and never
			// indexed.
			dataBase = this;
			
			init();
		}
	}
	
	private void init()
	{ 
		// template
		//action
		//	spriteName + '-' + actionName , action
		actionTable = new Hashtable();
		// Hashtable.Add throws on a duplicate key, so the same sprite and action name pair
		// appearing twice stops indexing. Because names are joined by a dash, sprite "a-b" with
		// action "c" and sprite "a" with action "b-c" also produce the same key.
		for(int i = 0; i < spriteData.Length; i ++)
		{
			for(int j = 0; j < spriteData[i].actionList.Length; j ++)
			{
				actionTable.Add(spriteData[i].spriteName + DASH + spriteData[i].actionList[j].actionName, spriteData[i].actionList[j]);
			}
		}

		//collision 
		//	spriteName + '-' + actionName + '-' + collisionName , collision
		collisionTable = new Hashtable();
		// Collision keys add the collision name as a third part, so each collision name must be
		// unique within its action.
		for(int i = 0; i < spriteData.Length; i ++)
		{
			for(int j = 0; j < spriteData[i].actionList.Length; j ++)
			{
				for(int k = 0; k < spriteData[i].actionList[j].collisions.Length; k ++)
				{
					collisionTable.Add(
						spriteData[i].spriteName 
						+ DASH + spriteData[i].actionList[j].actionName 
						+ DASH + spriteData[i].actionList[j].collisions[k].collisionName, 
						spriteData[i].actionList[j].collisions[k]
					);
				}
			}
		}
	}
}
