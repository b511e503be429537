/// <summary>
/// A game item shown by its sprite; converts explicitly to that sprite's name.
/// </summary>
public class ItemLists
{
    public string m_spriteName;

    public static explicit operator string(ItemLists item)
    {
        return item.m_spriteName;
    }
}
