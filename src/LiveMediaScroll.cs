using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dashboard row of channel tiles, used by both the Live TV and the Catch-Up tab; DeshBoardManager
/// fills allLive and reloads the scroller.
/// </summary>
public class LiveMediaScroll : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<LiveContentDataClass> allLive = new List<LiveContentDataClass>();

    void Start()
    {
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return allLive.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Fixed tile width; must match the LiveMediaTile prefab.
        return 250f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        LiveMediaTile cellView = scroller.GetCellView(cellViewPrefab) as LiveMediaTile;
        cellView.name = "LiveMediaTile " + dataIndex;
        cellView.SetLiveTile(allLive[dataIndex]);
        return cellView;
    }
}
