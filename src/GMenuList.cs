/*
 * Keeps a vertical pool of reusable item views and scrolls a longer data array through them by
 * recycling. A view that leaves one edge of the visible band is moved to the other edge and bound
 * to the neighbouring data entry. The setters store layout values, the prototype, optional leading
 * default items and the data array, and each one marks the layout dirty. updateMenu rebuilds
 * through forceBuildItem when dirty, cloning the prototype until the band is covered, and then
 * moves views downward or upward as needed. Positions are item centres, and y decreases downward
 * from startPosition.
 */
using UnityEngine;
using System.Collections.Generic;
using Vector2=UnityEngine.Vector2;

//优化可翻页菜单
//      item克隆比new更快 放弃使用mono
public partial class GMenuList
{
    //menu的item
    public interface IVisualItem
    {
        //用于item检测的相对原点占位
        Rect getItemRange();
        //由menu设定相对原点
        void setItemPosition(float x, float y);
        //item绑定的数据
        void setItemData(IDataItem data);
        //显示状态
        void setItemActive(bool active);
        //克隆自己，结果不设定位置
        IVisualItem cloneItem();
    }



    //item 原型
    private IVisualItem itemPrototype = null;
    //item 列表
    private List<IVisualItem> itemList = null;
    //item默认项
    private IVisualItem[] defaultItems = null;
    //item数据
    private IDataItem[] datas = null;
    //起始位置
    private Vector2 startPosition;
    //item间距
    private float itemSpace;
    //额外视图
    private float additionVisual;
    //区域
    private Rect menuRange;
    //第一个item对应Data的下标
    private int firstItemDataIndex = 0;
    //标记需要重新布局一次
    private bool itemBuildFlag = false;

    //设置menu区域
    public GMenuList setMenuRange(Rect menuRange)
    {
        this.menuRange = menuRange;
        itemBuildFlag = true;
        return this;
    }
    //设置item起始位置
    public GMenuList setStartPosition(Vector2 startPosition)
    {
        this.startPosition = startPosition;
        itemBuildFlag = true;
        return this;
    }
    //设置item间距
    public GMenuList setItemSpace(float space)
    {
        itemSpace = space;
        itemBuildFlag = true;
        return this;
    }
    //设置额外可视范围
    public GMenuList setAdditionVisual(float additionRange)
    {
        additionVisual = additionRange;
        itemBuildFlag = true;
        return this;
    }
    //设置item克隆模板与默认项
    public GMenuList setVisualItem(IVisualItem prototype, IVisualItem[] defaultItems = null, bool keepList = false)
    {
        itemPrototype = prototype;
        // With keepList the existing pool, clones included, is kept; otherwise an empty list is
        // started.
        if (itemList == null || !keepList)
        {
            itemList = new List<IVisualItem>();
        }
        // The previous default items are taken out first, so replacing them leaves no stale
        // entries.
        if (this.defaultItems != null && itemList != null)
        {
            for (int i = 0; i < this.defaultItems.Length; i++)
            {
                itemList.Remove(this.defaultItems[i]);
            }
        }
        this.defaultItems = defaultItems;
        if (defaultItems != null)
        {
            // Inserting at index 0 from the last item backwards keeps the defaults in their given
            // order at the front.
            for (int i = defaultItems.Length - 1; i >= 0; i--)
            {
                itemList.Insert(0, defaultItems[i]);
            }
        }
        // The prototype is the first recyclable view and is added only once.
        if (!itemList.Contains(prototype))
        {
            itemList.Add(prototype);
        }
        itemBuildFlag = true;
        return this;
    }
    //设置数据项
    public GMenuList setDataItem(IDataItem[] datas)
    {
        this.datas = datas;
        itemBuildFlag = true;
        return this;
    }

    //强制构建item，保证menu显示正确
    public void forceBuildItem()
    {
        // Building needs a pool, data and a prototype; without them the dirty flag stays set.
        if (itemList == null || datas == null || itemPrototype == null)
        {
            return;
        }

        float itemY = 0;
        int index = 0;
        // Builds enough views to fill the range plus the extra band and two more items, so a full
        // item is always ready past either edge. Example: height 10, extra 0, item 2, space 0.5
        // builds views until y reaches 15. Views already in the pool past that are laid out too.
        while (itemY < menuRange.height + additionVisual + (itemPrototype.getItemRange().height + itemSpace) * 2 || index < itemList.Count)
        {
            IVisualItem one = null;
            if (index < itemList.Count)
            {
                one = itemList[index];
            }
            else
            {
                one = itemPrototype.cloneItem();
                itemList.Add(one);
            }

            // Views past the data length stay pooled but hidden; default items are bound too,
            // taking the first data entries.
            if (index < datas.Length)
            {
                one.setItemActive(true);
                one.setItemData(datas[index]);
            }
            else
            {
                one.setItemActive(false);
            }

            // Half heights plus itemSpace put neighbouring edges one itemSpace apart. Example:
            // with heights of 2 and a space of 0.5, the centres are at start.y, start.y - 2.5 and
            // start.y - 5.
            if (index > 0)
            {
                itemY += itemSpace + one.getItemRange().height * 0.5f;
            }

            one.setItemPosition(startPosition.x, startPosition.y - itemY);
            itemY += one.getItemRange().height * 0.5f;
            index++;
        }

        // After a build, view i shows data entry i, so the first recyclable view, right after the
        // defaults, shows the entry at the default count.
        firstItemDataIndex = defaultItems == null ? 0 : defaultItems.Length;
        itemBuildFlag = false;
    }

    //获取患处的item，用于绑定UI事件
    public IVisualItem[] getVisualItems()
    {
        if (itemList == null)
        {
            return null;
        }
        // A copy of the pool is returned, so later recycling does not reorder the caller's array;
        // the views themselves are shared.
        return itemList.ToArray();
    }

    //更新动态菜单
    public void updateMenu()
    {
        if (itemList == null || datas == null || itemPrototype == null)
        {
            return;
        }
        if (itemBuildFlag)
        {
            forceBuildItem();
        }
        if (itemList.Count == 0)
        {
            return;
        }
        //首item不可移动
        int index = defaultItems == null ? 0 : defaultItems.Length;
        // Recycling starts after the defaults; if the pool holds only defaults, there is nothing
        // to move.
        if (index >= itemList.Count)
        {
            return;
        }

        //顶对齐方向检查
        float menuTop = menuRange.y + (menuRange.height + additionVisual) * 0.5f;
        // While the top recyclable view's upper edge is at or below the band top, the last view
        // moves above it and firstItemDataIndex steps back one entry, stopping at the default
        // count.
        while (itemList[index].getItemRange().y + itemList[index].getItemRange().height * 0.5f <= menuTop)
        {
            if (firstItemDataIndex <= index)
            {
                break;
            }
            //循环列表，尾视图移动到顶部视图之上
            IVisualItem last = itemList[itemList.Count - 1];
            // The moved view is stacked directly above the current top view, with one itemSpace
            // between their edges.
            last.setItemPosition(startPosition.x, itemList[index].getItemRange().y + itemList[index].getItemRange().height * 0.5f + itemSpace + last.getItemRange().height * 0.5f);
            itemList.Remove(last);
            itemList.Insert(index, last);
            //修正显示第1项下标
            firstItemDataIndex--;
            //更新数据
            last.setItemData(datas[firstItemDataIndex]);
        }
        //底对齐方向检查
        float menuBottom = menuRange.y - (menuRange.height + additionVisual) * 0.5f;
        // Mirror check at the bottom: while the last view's lower edge is at or above the band
        // bottom and more data follows, the first recyclable view moves below it.
        while (itemList[itemList.Count - 1].getItemRange().y - itemList[itemList.Count - 1].getItemRange().height * 0.5f >= menuBottom)
        {
            //计算末项下标
            int lastIndex = firstItemDataIndex + itemList.Count - 1 - index;
            // lastIndex is the data entry shown by the last view. Example: 2 defaults, 8 views and
            // firstItemDataIndex 5 give 5 + 8 - 1 - 2 = 10.
            if (lastIndex >= datas.Length - 1)
            {
                break;
            }
            //循环列表，首视图移动到尾视图之下
            IVisualItem first = itemList[index];
            first.setItemPosition(startPosition.x, itemList[itemList.Count - 1].getItemRange().y - itemList[itemList.Count - 1].getItemRange().height * 0.5f - itemSpace - first.getItemRange().height * 0.5f);
            itemList.Remove(first);
            // Removing and appending keeps the list order equal to the top-to-bottom screen order,
            // which both loops rely on.
            itemList.Add(first);
            //修正显示第1项下标
            lastIndex++;
            firstItemDataIndex++;
            // 更新数据
            first.setItemData(datas[lastIndex]);
        }
    }
}
