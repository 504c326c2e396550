/// <summary>
/// What an item cell shows under the icon.
/// </summary>
public enum DisplayItemStatus
{
    NoItem,
    Nothing,
    SliderOnly,
    CountOnly
}
