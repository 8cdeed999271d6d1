/*
 * Feeds the catch-up programme list to an EnhancedScroller. Start registers this object as the
 * scroller's delegate. The scroller then asks it for the row count, a fixed 85-unit row size and a
 * CatchUpDetailBtn filled from currentDateEpgs for each index.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

public class CatchUpDetailBtnController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<EpgDataClass> currentDateEpgs = new List<EpgDataClass>();

    void Start()
    {
        // Sets the frame-rate cap for the whole application, not just for this list.
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return currentDateEpgs.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 85f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // cellViewPrefab must carry a CatchUpDetailBtn, because otherwise the as-cast yields null
        // and the next line throws.
        CatchUpDetailBtn cellView = scroller.GetCellView(cellViewPrefab) as CatchUpDetailBtn;
        cellView.name = "ContentBtn " + dataIndex;
        cellView.SetCatchUpValue(currentDateEpgs[dataIndex]);
        return cellView;
    }
}
