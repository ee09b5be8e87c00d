/*
 * Sorts recent files newest first by comparing y's Date to x's, which reverses the ascending
 * order.
 */
namespace QuareFen.Presentation.RecentFiles;

public class RecentFilesComparer : IComparer<RecentFileViewModel>
{
    public int Compare(RecentFileViewModel x, RecentFileViewModel y)
    {
        return y.Date.CompareTo(x.Date);
    }
}
