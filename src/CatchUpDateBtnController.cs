using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scroller delegate for the catch-up date selector; DetailManager fills allCatchUpDates newest
/// first, then reloads the scroller.
/// </summary>
public class CatchUpDateBtnController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<CatchupDate> allCatchUpDates = new List<CatchupDate>();

    void Start()
    {
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return allCatchUpDates.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Fixed button width; must match the CatchUpDateBtn prefab.
        return 160f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        CatchUpDateBtn cellView = scroller.GetCellView(cellViewPrefab) as CatchUpDateBtn;
        cellView.name = "CatchUpDateBtn " + dataIndex;
        cellView.SetDateValue(allCatchUpDates[dataIndex]);
        return cellView;
    }
}
