/*
 * Binds allEpisodes to an EnhancedScroller. Start registers this object as the delegate. The
 * scroller then gets the episode count, a fixed 216-unit cell size and an EpisodeBtn bound for
 * each index.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

public class EpisodeBtnController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<EpisodeDataClass> allEpisodes = new List<EpisodeDataClass>();

    void Start()
    {
        // Sets the frame-rate cap for the whole application.
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return allEpisodes.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 216f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        EpisodeBtn cellView = scroller.GetCellView(cellViewPrefab) as EpisodeBtn;
        cellView.name = "EpisodeBtn " + dataIndex;
        cellView.SetEpisodeDetail(allEpisodes[dataIndex]);
        return cellView;
    }
}
