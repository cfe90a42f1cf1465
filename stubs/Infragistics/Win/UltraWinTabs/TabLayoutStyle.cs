// Stand-in for the commercial WinForms control suite: how a tab strip lays out its tabs, written from the
// callers in this repo.
namespace Infragistics.Win.UltraWinTabs
{
    public enum TabLayoutStyle
    {
        /// <summary>One row, each tab as wide as its text.</summary>
        SingleRowAutoSize,
        /// <summary>One row, every tab as wide as the widest text.</summary>
        SingleRowFixedWidth
    }
}
