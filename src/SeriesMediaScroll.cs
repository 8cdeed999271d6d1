using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dashboard row of series tiles; DeshBoardManager fills allSeries and reloads the scroller.
/// </summary>
public class SeriesMediaScroll : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<SeriesContentDataClass> allSeries = new List<SeriesContentDataClass>();

    void Start()
    {
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return allSeries.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Fixed poster width; must match the SeriesMediaTile prefab.
        return 216f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        SeriesMediaTile cellView = scroller.GetCellView(cellViewPrefab) as SeriesMediaTile;
        cellView.name = "SeriesMediaTile " + dataIndex;
        cellView.SetSeriesTile(allSeries[dataIndex]);
        return cellView;
    }
}
