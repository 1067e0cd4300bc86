/*
 * Gives each screen a name; the shown views return their scene name, and MapSelectionView reports
 * it to analytics.
 */
namespace Assets.Code.View
{
    public interface IView
    {
        string ViewName { get; }
    }
}
