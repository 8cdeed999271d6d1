/*
 * Supplies the detail screen's content list to an EnhancedScroller. It holds one public list per
 * mode and uses DetailManager's mode flags to choose which list is counted and bound. Start
 * registers this object as the delegate. The scroller then asks for the count, a fixed 80-unit row
 * height and a bound DetailContentBtn for each index.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

public class DetailContentBtnController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;

    [HideInInspector] public List<LiveContentDataClass> liveCategoryContent = new List<LiveContentDataClass>();
    [HideInInspector] public List<MovieContentDataClass> movieCategoryContent = new List<MovieContentDataClass>();
    [HideInInspector] public List<SeriesContentDataClass> seriesCategoryContent = new List<SeriesContentDataClass>();
    [HideInInspector] public List<LiveContentDataClass> catchUpCategoryContent = new List<LiveContentDataClass>();

    // _________ UNITY FUNCTIONS _________ //
    void Start()
    {
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Flags are checked in the same order as in GetCellView. If no flag is set, the count is 0
        // even when some list holds entries.
        if (DetailManager.Instance.isLive) { return liveCategoryContent.Count; }
        else if (DetailManager.Instance.isMovies) { return movieCategoryContent.Count; }
        else if (DetailManager.Instance.isSeries) { return seriesCategoryContent.Count; }
        else if (DetailManager.Instance.isCatchup) { return catchUpCategoryContent.Count; }
        else { return 0; }
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 80f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        DetailContentBtn cellView = scroller.GetCellView(cellViewPrefab) as DetailContentBtn;
        cellView.name = "ContentBtn " + dataIndex;
        if (DetailManager.Instance.isLive)
        {
            // Only the argument for the current mode is passed, and the cell reads the same flags
            // to know which argument to use.
            cellView.SetDetailContent(liveCategoryContent[dataIndex], null, null, null);
        }
        else if (DetailManager.Instance.isMovies)
        {
            cellView.SetDetailContent(null, movieCategoryContent[dataIndex], null, null);
        }
        else if (DetailManager.Instance.isSeries)
        {
            cellView.SetDetailContent(null, null, seriesCategoryContent[dataIndex], null);
        }
        else if (DetailManager.Instance.isCatchup)
        {
            cellView.SetDetailContent(null, null, null, catchUpCategoryContent[dataIndex]);
        }
        return cellView;
    }
}
