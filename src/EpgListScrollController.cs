/*
 * Binds a channel's programme list to an EnhancedScroller. Start registers this object as the
 * delegate. The scroller then gets the entry count, a fixed 500-unit cell size and an EpgListObj
 * filled from currentChannelAllEpgs for each index.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

public class EpgListScrollController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<EpgDataClass> currentChannelAllEpgs = new List<EpgDataClass>();
    void Start()
    {
        // Sets the frame-rate cap for the whole application.
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return currentChannelAllEpgs.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 500f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        EpgListObj cellView = scroller.GetCellView(cellViewPrefab) as EpgListObj;
        cellView.name = "ContentBtn " + dataIndex;
        cellView.SetEpgValue(currentChannelAllEpgs[dataIndex]);
        return cellView;
    }
}
