/*
 * Manages stacks of nested levels, where each level is a GLevel subclass that receives lifecycle
 * callbacks. A driver, created by Driver or NewDriver on its own GameObject, is the only kind that
 * runs from Unity's Update. Each frame the driver calls onLevelStart once and then onLevelUpdate
 * on the top of its stack, then recurses into that level's own stack. Next, Replace and Back
 * change a stack and go through changeLevelOut, changeLevelIn and changeLevelEnd, which call the
 * end, removed, initialize, then added or back callbacks in that order. With animation, the
 * container waits in an animate-out or animate-in state, holding the pending change in its stamp
 * fields, until the child calls LevelAnimateEnd.
 */
using UnityEngine;
using System.Collections;


public class GLevel : MonoBehaviour {

	/// <summary>
	/// STATE_START makes this container's next driverUpdate call onLevelStart once on the top level
	/// and then switch to STATE_UPDATE.
	/// </summary>
	private const int STATE_START = 0;
	private const int STATE_UPDATE = 1;
	private const int STATE_ANIMATE_OUT = 2;
	private const int STATE_ANIMATE_IN = 3;
	
	private static GLevel _driver = null;
	private static GLevel _empty = null;

	//父容器Level
	private GLevel _parent = null;
	//子容器
	private System.Collections.Stack stack = new System.Collections.Stack();
	//清除关卡时记录状态
	private GLevel currentLevelStamp = null;
	/// <summary>
	/// Pending change kept while an out or in animation runs, so the argument-free changeLevelIn
	/// and changeLevelEnd can resume it.
	/// </summary>
	private GLevel nextLevelStamp = null;
	private bool isRemoveStamp = false;
	private bool isBackStamp = false;
	//容器状态
	private int levelState = STATE_UPDATE;
	//初始化标记
	private bool initFlag = false;
	//驱动器标记
	private bool driverFlag = false;


	//————————————————————————————————————
	// 静态方法

	//获取唯一驱动器
	public static GLevel Driver()
	{
		return driver();
	}
	
	//新建一个驱动器
	public static GLevel NewDriver()
	{
		return create();
	}

	//获取唯一一个空容器，仅可用作父容器
	public static GLevel Empty()
	{
		if(_empty == null)
		{
			GameObject game=new GameObject("_EmptyLevel");
			_empty = game.AddComponent<GLevel>();
		}
		return _empty;
	}


	//————————————————————————————————————
	// 公开方法

	//置入下一个容器
	public void Next(GLevel level,bool withAnimate=false)
	{
		// Null levels and driver objects are refused as children; an accepted level gets this
		// container as its parent.
		if(level == null || level.driverFlag) return;
		if(levelState == STATE_ANIMATE_OUT || levelState == STATE_ANIMATE_IN){Debug.Log("You can not change level while still animating");return;}
		// The previous top stays on the stack below the new level, so Back can return to it.
		GLevel current = ((stack.Count > 0) ? (GLevel)stack.Peek(): null);
		stack.Push(level);
		level._parent = this;
		changeLevelOut(current, level, false, false, withAnimate);
	}
	
	//覆盖到下一个容器
	public void Replace(GLevel level,bool withAnimate=false)
	{
		if(level == null || level.driverFlag) return;
		if(levelState == STATE_ANIMATE_OUT || levelState == STATE_ANIMATE_IN){Debug.Log("You can not change level while still animating");return;}
		// The old top is popped before the push, so Back can no longer reach it and it receives
		// onLevelRemoved.
		GLevel current = ((stack.Count > 0) ? (GLevel)stack.Pop(): null);
		stack.Push(level);
		level._parent = this;
		changeLevelOut(current, level, true, false, withAnimate);
	}
	
	//回退一个容器
	public void Back(bool withAnimate=false)
	{
		if(levelState == STATE_ANIMATE_OUT || levelState == STATE_ANIMATE_IN){Debug.Log("You can not change level while still animating");return;}
		// On an empty stack both are null, so the only effect is a reset to STATE_START and
		// onChildLevelChanged(null, null).
		GLevel current = ((stack.Count > 0) ? (GLevel)stack.Pop(): null);
		GLevel next = ((stack.Count > 0) ? (GLevel)stack.Peek(): null);
		changeLevelOut(current, next, true, true, withAnimate);
	}
	
	//显式调用结束动画，也许用处不大
	public void LevelAnimateEnd()
	{
		// A level calls this on itself when its animation finishes. It moves the parent from
		// animate-out to the actual change, or from animate-in to the end; in any other parent
		// state nothing happens.
		if(_parent!=null)
		{
			if(_parent.levelState == STATE_ANIMATE_OUT)
				_parent.changeLevelIn();
			else if(_parent.levelState == STATE_ANIMATE_IN)
				_parent.changeLevelEnd();
		}
	}
	
	//获取当前容器
	public GLevel Current()
	{
		return (stack.Count>0)?(GLevel)stack.Peek():null;
	}
	
	//获取父容器
	public GLevel Parent()
	{
		return _parent;
	}


	//————————————————————————————————————
	// 继承方法

	protected virtual void onLevelInitialize(){}
	protected virtual void onLevelAdded(){}
	protected virtual void onLevelStart(){}
	protected virtual void onLevelUpdate(){}
	protected virtual void onLevelEnd(){}
	protected virtual void onLevelRemoved(){}
	protected virtual void onLevelBack(GLevel from){}
	protected virtual void onLevelAnimateIn(GLevel from){}
	protected virtual void onLevelAnimateOut(GLevel to){}
	protected virtual void onChildLevelChanged(GLevel from,GLevel to){}


	//————————————————————————————————————
	// 私有方法

	//静态，创建唯一一个驱动器
	private static GLevel driver()
	{
		// Lazily creates one shared driver; NewDriver skips this and can make any number of
		// separate drivers.
		if(_driver == null)
			_driver = create();
		return _driver;
	}
	
	//静态，创建驱动器
	private static GLevel create()
	{
		GameObject game=new GameObject("_GLevelDriver");
		GLevel level=game.AddComponent<GLevel>();
		level.driverFlag = true;
		return level;
	}
	
	//unity驱动器更新
	private void Update () 
	{
		// Only drivers tick from Unity; ordinary levels are reached by recursion from their
		// parent's driverUpdate.
		if(driverFlag)
			driverUpdate();
	}

	//自更新
	private void driverUpdate()
	{
		if(stack.Count > 0)
		{
			GLevel level=(GLevel)stack.Peek();
			switch(levelState)
			{
			case STATE_START:
				level.onLevelStart();
				levelState=STATE_UPDATE;
				break;
			case STATE_UPDATE:
				level.onLevelUpdate();
				break;
			}
			// The recursion walks down the chain of current levels, one per nesting depth, each
			// frame.
			level.driverUpdate();
		}
	}
	
	//退出调用
	private void changeLevelOut(GLevel current,GLevel next,bool isRemove,bool isBack,bool withAnimate)
	{
		// Without a current level there is nothing to animate out, so the change goes straight in,
		// still animating in when withAnimate is set.
		if(current != null && withAnimate)
		{
			levelState=STATE_ANIMATE_OUT;
			currentLevelStamp = current;
			nextLevelStamp = next;
			isRemoveStamp = isRemove;
			isBackStamp = isBack;
			current.onLevelAnimateOut(next);
		}
		else
		{
			//实际进入
			changeLevelIn(current,next,isRemove,isBack,withAnimate);
		}
	}
	
	//实际进入
	private void changeLevelIn()
	{
		// Resumes after the out animation; withAnimate is forced true so the incoming level also
		// animates in.
		changeLevelIn(currentLevelStamp,nextLevelStamp,isRemoveStamp,isBackStamp,true);
	}
	
	//实际进入
	private void changeLevelIn(GLevel current,GLevel next,bool isRemove,bool isBack,bool withAnimate)
	{
		if(current != null)
		{
			current.onLevelEnd();
			if(isRemove) current.onLevelRemoved();
		}
		
		if(next != null)
		{
			// onLevelInitialize runs only the first time a level becomes current, even if it is
			// later removed and added again.
			if(!next.initFlag)
			{
				next.initFlag=true;
				next.onLevelInitialize();
			}
			
			if(isBack)
				next.onLevelBack(current);
			else
				next.onLevelAdded();
			
			// The change pauses here in STATE_ANIMATE_IN, so Next, Replace and Back are refused
			// until LevelAnimateEnd. When next is null, the change ends at once.
			if(withAnimate)
			{
				levelState=STATE_ANIMATE_IN;
				currentLevelStamp = current;
				nextLevelStamp = next;
				next.onLevelAnimateIn(current);
				return ;
			}
		}
		changeLevelEnd(current,next);
	}
	
	//实际结束
	private void changeLevelEnd()
	{
		changeLevelEnd(currentLevelStamp,nextLevelStamp);
	}
	
	//实际结束
	private void changeLevelEnd(GLevel current,GLevel next)
	{
		levelState=STATE_START;
		onChildLevelChanged(current,next);
	}
}
