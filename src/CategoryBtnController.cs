using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scroller delegate for the all-categories panel; DetailManager fills allCategory (with each
/// category's contentCount set) and reloads the scroller.
/// </summary>
public class CategoryBtnController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    [HideInInspector] public List<CategoryDataClass> allCategory = new List<CategoryDataClass>();

    void Start()
    {
        Application.targetFrameRate = 60;
        scroller.Delegate = this;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return allCategory.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Fixed row height; must match the CategoryBtn prefab.
        return 80f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        CategoryBtn cellView = scroller.GetCellView(cellViewPrefab) as CategoryBtn;
        cellView.name = "CategoryBtn " + dataIndex;
        cellView.SetCategoryValue(allCategory[dataIndex]);
        return cellView;
    }
}
