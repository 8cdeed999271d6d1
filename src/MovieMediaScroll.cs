using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dashboard row of movie tiles; DeshBoardManager fills allMovie and reloads the scroller.
/// </summary>
public class MovieMediaScroll : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<MovieContentDataClass> allMovie = new List<MovieContentDataClass>();

    void Start()
    {
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return allMovie.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Fixed poster width; must match the MovieMediaTile prefab.
        return 216f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        MovieMediaTile cellView = scroller.GetCellView(cellViewPrefab) as MovieMediaTile;
        cellView.name = "MovieMediaTile " + dataIndex;
        cellView.SetMovieTile(allMovie[dataIndex]);
        return cellView;
    }
}
