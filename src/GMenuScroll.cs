/*
 * Recycles a pool of item views to show a longer vertical data array inside a rectangular range.
 * The setters store layout and data and mark the layout dirty. The next updateMenu then lays out
 * the views, cloning the prototype until the range is covered, binds view i to data entry i and
 * resets the first index to 0. On every call it then moves the last view above the top while a gap
 * opens there and earlier data exists, and the first view below the bottom while more data
 * follows, rebinding each moved view. Default items, when given, join the pool ahead of the
 * prototype and are recycled like the other views.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

//优化可翻页菜单
//      item克隆比new更快 放弃使用mono
public partial class GMenuScroll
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
    //item数据
    private IDataItem[] datas = null;
    //起始位置
    private Vector2 startPosition;
    //item间距
    private float itemSpace;
    //区域
    private Rect menuRange;
    //第一个item对应Data的下标
    private int firstItemDataIndex = 0;
    //标记需要重新布局一次
    private bool itemBuildFlag = false;

    //设置menu区域
    public GMenuScroll setMenuRange(Rect menuRange)
    {
        this.menuRange = menuRange;
        itemBuildFlag = true;
        return this;
    }

    //设置startPosition与itemSpace
    public GMenuScroll setStartPosition(Vector2 startPosition, float space)
    {
        this.startPosition = startPosition;
        this.itemSpace = space;
        itemBuildFlag = true;
        return this;
    }

    //设置item克隆模板与默认项
    public GMenuScroll setVisualItem(IVisualItem prototype, IVisualItem[] defaultItems = null)
    {
        itemPrototype = prototype;
        // Each call starts a new pool that holds only the default items and the prototype.
        itemList = new List<IVisualItem>();
        if (defaultItems != null)
        {
            for (int i = 0; i < defaultItems.Length; i++)
            {
                itemList.Add(defaultItems[i]);
            }
        }
        itemList.Add(prototype);
        itemBuildFlag = true;
        return this;
    }
    //设置数据项
    public GMenuScroll setDataItem(IDataItem[] datas)
    {
        this.datas = datas;
        itemBuildFlag = true;
        return this;
    }

    //更新动态菜单
    public void updateMenu()
    {
        if (itemList == null || datas == null || itemPrototype == null)
        {
            return;
        }
        // The rebuild places centres downward from startPosition, half heights plus itemSpace
        // apart, and hides views that have no data entry.
        if (itemBuildFlag)
        {
            float itemY = 0;
            int index = 0;
            // Builds views for the range height plus two items and spacings, leaving one spare
            // view beyond each edge; views already in the pool past that are laid out too.
            while (itemY < menuRange.height + (itemPrototype.getItemRange().height + itemSpace) * 2 || index < itemList.Count)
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

                if (index < datas.Length)
                {
                    one.setItemActive(true);
                    one.setItemData(datas[index]);
                }
                else
                {
                    one.setItemActive(false);
                }

                if (index > 0)
                {
                    itemY += itemSpace + one.getItemRange().height * 0.5f;
                }

                one.setItemPosition(startPosition.x, startPosition.y - itemY);
                itemY += one.getItemRange().height * 0.5f;
                index++;
            }
            // After the build, list index 0 shows data entry 0, which the recycle loops below
            // assume.
            firstItemDataIndex = 0;
            itemBuildFlag = false;
        }
        if (itemList.Count == 0)
        {
            return;
        }
        //顶对齐方向检查
        while (itemList[0].getItemRange().y + itemList[0].getItemRange().height * 0.5f <= menuRange.y + menuRange.height * 0.5f)
        {
            // The top loop runs while the first view's upper edge is at or below the range top,
            // and it stops at data entry 0.
            if (firstItemDataIndex <= 0)
            {
                break;
            }
            //循环列表，尾视图移动到顶部视图之上
            IVisualItem last = itemList[itemList.Count - 1];
            // The moved view is stacked directly above the current first view, edge to edge plus
            // itemSpace.
            last.setItemPosition(startPosition.x, itemList[0].getItemRange().y + itemList[0].getItemRange().height * 0.5f + itemSpace + last.getItemRange().height * 0.5f);
            itemList.Remove(last);
            itemList.Insert(0, last);
            //修正显示第1项下标
            firstItemDataIndex--;
            //更新数据
            last.setItemData(datas[firstItemDataIndex]);
        }
        //底对齐方向检查
        while (itemList[itemList.Count - 1].getItemRange().y - itemList[itemList.Count - 1].getItemRange().height * 0.5f >= menuRange.y - menuRange.height * 0.5f)
        {
            //计算末项下标
            int lastIndex = firstItemDataIndex + itemList.Count - 1;
            // lastIndex is the data entry of the last view. Example: 6 views with
            // firstItemDataIndex 3 give 8; with 9 entries the loop stops because 8 is the final
            // index.
            if (lastIndex >= datas.Length - 1)
            {
                break;
            }
            //循环列表，首视图移动到尾视图之下
            IVisualItem first = itemList[0];
            first.setItemPosition(startPosition.x, itemList[itemList.Count - 1].getItemRange().y - itemList[itemList.Count - 1].getItemRange().height * 0.5f - itemSpace - first.getItemRange().height * 0.5f);
            itemList.Remove(first);
            // Removing and appending keeps the list order equal to the top-to-bottom screen order.
            itemList.Add(first);
            //修正显示第1项下标
            lastIndex++;
            firstItemDataIndex++;
            //更新数据
            first.setItemData(datas[lastIndex]);
        }
    }
}
