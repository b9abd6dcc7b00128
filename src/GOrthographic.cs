/*
 * Switches this object's camera to orthographic projection, sized so that a fixed world length
 * spans the screen width or height. It then snaps chosen objects to the corners or edge centres of
 * the resulting view. refreshOrtho sets orthographicSize and caches the view's corner offsets, and
 * the width, height and corner getters read those cached values. updateAlign runs refreshOrtho and
 * then moves each target's x and y while keeping its z; it runs on Awake and, outside play mode,
 * whenever the object is selected in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GOrthographic : MonoBehaviour {

	//————————————————————————————————————
	// 公开数据类型

	//设置枚举
	public enum FixedType
	{
		FillWidth, //以宽度为固定长度单位
		FillHeight //以长度为固定宽度单位
	}
	
	//定位枚举
	public enum Align
	{
		//顶左
		TopLeft,
		//顶中
		Top,
		//顶右
		TopRight,
		//左中
		Left,
		//右中
		Right,
		//左下
		BottomLeft,
		//下中
		Bottom,
		//右下
		BottomRight
	}
	
	//定位设置
	[System.Serializable]
	public class AlignSetting
	{
		public Align align;
		public GameObject alignTarget;
	}
	
	
	//————————————————————————————————————
	// 数据参数
	
	//设定类型
	public FixedType fixedType;
	//固定的长度单位
	public float fixedSize = 1f;
	//定位设置
	public AlignSetting[] alignSettings;
	
	
	//————————————————————————————————————
	// 对象缓存
	
	//摄像机
	private Camera cameraCache;
	//摄像机辐射视口的左下角
	private Vector2 leftBottom;
	//摄像机辐射视口的右顶角
	private Vector2 rightTop;
	
	
	//————————————————————————————————————
	// 公开方法

	//重置摄像机属性
	public void refreshOrtho()
	{
		cameraCache = camera;

		//强制使用正交投影
		cameraCache.orthographic = true;
		
		//计算正交投影尺寸
		if(fixedType == FixedType.FillWidth)
		{
			// FillWidth makes the visible width equal fixedSize. Example: fixedSize 10 at aspect
			// 0.5 gives a size of 10, so the view is 10 wide and 20 high. On a square screen
			// neither branch runs, and the previous size stays.
			if(Screen.width < Screen.height)
				cameraCache.orthographicSize = fixedSize / cameraCache.aspect * 0.5f;
			else if(Screen.width > Screen.height)
				cameraCache.orthographicSize = fixedSize / cameraCache.aspect * 0.5f;
		}
		else
		{
			// FillHeight makes the visible height equal fixedSize, since orthographicSize is half
			// the view height.
			if(Screen.width < Screen.height)
				cameraCache.orthographicSize = fixedSize * 0.5f;
			else if(Screen.width > Screen.height)
				cameraCache.orthographicSize = fixedSize * 0.5f;
		}
		
		//计算摄像机四个角点
		leftBottom = new Vector2(-cameraCache.orthographicSize*cameraCache.aspect,-cameraCache.orthographicSize);
		// The corners are offsets from the camera centre, not world positions; updateAlign adds
		// the camera position to them.
		rightTop = new Vector2(cameraCache.orthographicSize*cameraCache.aspect, cameraCache.orthographicSize);
	}
	
	//获取左下角
	public Vector2 getLeftBottom()
	{
		return leftBottom;
	}
	
	//获取右顶角
	public Vector2 getRightTop()
	{
		return rightTop;
	}
	
	//获取宽度
	public float getWidth()
	{
		return rightTop.x - leftBottom.x;
	}
	
	//获取高度
	public float getHeight()
	{
		return rightTop.y - leftBottom.y;
	}
	
	
	//————————————————————————————————————
	// unity方法
	
	private void Awake()
	{
		updateAlign();
	}
	
	
	//————————————————————————————————————
	// 私有方法

	//更新定位
	private void updateAlign()
	{
		refreshOrtho();
		// refreshOrtho has already run, so the projection is updated even when there is nothing to
		// align.
		if(alignSettings == null) return;
		float left = leftBottom.x;
		float hCenter = left + getWidth() * 0.5f;
		float right = rightTop.x;
		float down = leftBottom.y;
		float vCenter = down + getHeight()*0.5f;
		float up = rightTop.y;
		Vector2 worldOffset = Vector2.zero;
		for(int i=0;i<alignSettings.Length;i++)
		{
			// Entries without a target are skipped.
			if(alignSettings[i].alignTarget == null) continue;
			switch(alignSettings[i].align)
			{
			case Align.TopLeft:
				worldOffset = new Vector2(left, up);
				break;
			case Align.Top:
				worldOffset = new Vector2(hCenter, up);
				break;
			case Align.TopRight:
				worldOffset = new Vector2(right, up);
				break;
			case Align.Left:
				worldOffset = new Vector2(left, vCenter);
				break;
			case Align.Right:
				worldOffset = new Vector2(right, vCenter);
				break;
			case Align.BottomLeft:
				worldOffset = new Vector2(left, down);
				break;
			case Align.Bottom:
				worldOffset = new Vector2(hCenter, down);
				break;
			case Align.BottomRight:
				worldOffset = new Vector2(right, down);
				break;
			}
			
			// Only the camera's x and y are added; the target keeps its own z, and the camera's
			// rotation is not taken into account.
			alignSettings[i].alignTarget.transform.position = new Vector3(camera.transform.position.x + worldOffset.x, camera.transform.position.y + worldOffset.y, alignSettings[i].alignTarget.transform.position.z);
		}
	}
	
	//unity编辑器显示
	private void OnDrawGizmosSelected()
	{
		// In play mode, alignment happens only in Awake, so this component does not follow later
		// screen size changes.
		if(!Application.isPlaying)
		{
			updateAlign();
		}
	}
}
