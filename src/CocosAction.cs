/*
 * Runs every action as a single MonoBehaviour that lives across scenes. Static methods start,
 * stop, count and look up actions in one shared list. Update advances each action by either scaled
 * or real frame time. It stops and removes an action once it finishes or its target is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CocosAction : MonoBehaviour
{
    private ArrayList actionsList;
    private static CocosAction instance = null;
    private float realTimeStamp;

    /// <summary>
    /// Runs when AddComponent creates the instance. Setting the timestamp here makes the first
    /// real-time delta count from creation.
    /// </summary>
    CocosAction()
    {
		actionsList = new ArrayList();
        realTimeStamp = Time.realtimeSinceStartup;
    }

    // Common Action

    public static void RunAction(GameObject target, CCAction action)
    {
        if (target == null || action == null)
        {
            return;
        }

        // The action is started before it is added, so it already has its start state before the
        // first Update steps it.
        action.startWithTarget(target);
		Instance().actionsList.Add(action);
    }

    // Remove Action

    public static void StopAllActions(GameObject target)
    {
        if (target == null)
        {
            return;
        }
		
		for(int i = 0; i < Instance().actionsList.Count; ++ i)
		{
			CCAction action = (CCAction)Instance().actionsList[i];
			if (action.target == target)
			{
				action.stop();
				Instance().actionsList.RemoveAt(i);
				// Stepping back after RemoveAt keeps the next element, now shifted into slot i,
				// from being skipped.
				-- i;
			}
        }
    }

    /// <summary>
    /// Matching is by reference and the target argument is not checked. Every entry of this action
    /// in the list is stopped and removed.
    /// </summary>
    public static void StopAction(GameObject target, CCAction action)
    {
        if (action == null)
        {
            return;
        }
		
		for(int i = 0; i < Instance().actionsList.Count; ++ i)
		{
			if (action == Instance().actionsList[i])
			{
				action.stop();
				Instance().actionsList.RemoveAt(i);
				-- i;
			}
		}
    }

    public static void StopActionByTag(GameObject target, int tag)
    {
        if (target == null)
        {
            return;
        }
		
		for (int i = 0; i < Instance().actionsList.Count; ++ i)
		{
			CCAction action = (CCAction)Instance().actionsList[i];
			if (action.target == target && action.tag == tag)
			{
				action.stop();
				Instance().actionsList.RemoveAt(i);
				
				-- i;
			}
		}
    }

    // Get Action

    public static CCAction GetActionByTag(GameObject target, int tag)
    {
        if (target == null)
        {
            return null;
        }
		
		for (int i = 0; i < Instance().actionsList.Count; ++ i)
		{
			CCAction action = (CCAction)Instance().actionsList[i];
			if (action.target == target && action.tag == tag)
			{
				// Returns the first match in list order, which is the order the actions were
				// started.
				return action;
			}
        }
		
		return null;
    }

    public static int NumberOfRunningActions(GameObject target)
    {
        if (target == null)
        {
            return 0;
        }
		int count = 0;
		
		for (int i = 0; i < Instance().actionsList.Count; ++ i)
		{
			CCAction action = (CCAction)Instance().actionsList[i];
			if (action.target == target)
			{
				++ count;
			}
		}
		
		return count;
    }

    /// <summary>
    /// Creates the host GameObject on first use and keeps it across scene loads with
    /// DontDestroyOnLoad.
    /// </summary>
    public static CocosAction Instance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("_CocosAction");
            instance = go.AddComponent <CocosAction>();
            DontDestroyOnLoad(go);
        }

        return instance;
    }

    void Update()
    {
		// Real elapsed time since the last frame, which Time.timeScale does not affect. It is used
		// for actions with ignoreTimeScale set.
		float realtime = Time.realtimeSinceStartup - realTimeStamp;
        realTimeStamp = Time.realtimeSinceStartup;
        
        for(int i = 0; i < actionsList.Count; ++ i )                
        {
            CCAction action = (CCAction)actionsList[i];

            // Unity's == null is also true for destroyed objects, so actions whose target has been
            // destroyed are dropped here.
            if(action.target == null)
            {
                action.stop();
                actionsList.Remove(action);
                -- i;
            }
            else
            {
                action.step(action.ignoreTimeScale ? realtime : Time.deltaTime);
        
                if( action.isDone() )
                {
                    action.stop();
                    actionsList.Remove(action);
                    -- i;
                }
            }
        }
        
    }
}
