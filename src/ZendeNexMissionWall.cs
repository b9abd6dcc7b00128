/*
 * A mission wall component whose init, open and close do nothing and whose rating prize is always
 * 0.
 */
using UnityEngine;

public class ZendeNexMissionWall : MonoBehaviour
{
	public void init()
	{
	}
	
	public void open(ZendeNexTemplate.IZendeNexBehavior gameBehavior)
	{
	}
	
	public void close()
	{
	}
	
	public int getRatingPrize()
	{
		return 0;
	}
}
