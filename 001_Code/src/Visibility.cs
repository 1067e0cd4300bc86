/// <summary>
/// Four popup visibility states; MapSelectionView compares a popup's Visibility with Visible.
/// </summary>
public enum Visibility
{
    Hidden = 0,
    Hiding = 1,
    Showing = 2,
    Visible = 3,
}
