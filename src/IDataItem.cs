/// <summary>
/// The data a menu binds to an item view (GMenuList, GMenuScroll); the views know its real type.
/// </summary>
public interface IDataItem
{
}
