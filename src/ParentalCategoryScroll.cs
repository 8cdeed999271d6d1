/*
 * Binds allCategoryForSetting to an EnhancedScroller for the parental-control settings. Start
 * registers this object as the delegate. The scroller then gets the category count, a fixed
 * 73-unit row height and a ParentalCategoryButton bound for each index.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

public class ParentalCategoryScroll : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<CategoryDataClass> allCategoryForSetting = new List<CategoryDataClass>();
    void Start()
    {
        // Sets the frame-rate cap for the whole application, to the same value each list
        // controller here sets.
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return allCategoryForSetting.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 73f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        ParentalCategoryButton cellView = scroller.GetCellView(cellViewPrefab) as ParentalCategoryButton;
        cellView.name = "ParentalCategoryButton " + dataIndex;
        cellView.SetValue(allCategoryForSetting[dataIndex]);
        return cellView;
    }
}
