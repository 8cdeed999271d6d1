using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the all-categories panel: name, item count and a lock for parental-locked categories.
/// A click opens the category in the detail list, or in the full screen live player's list while
/// that player is open.
/// </summary>
public class CategoryBtn : EnhancedScrollerCellView
{
    private CategoryDataClass categoryData;

    [Header("Components")]
    [SerializeField] private Button categoryButton;
    [SerializeField] private TMP_Text categoryName;
    [SerializeField] private TMP_Text categoryCount;
    [SerializeField] private GameObject lockIcon;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        categoryButton.onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        // A locked category opens only after the parental password is accepted.
        if (lockIcon != null && lockIcon.activeSelf)
        {
            SettingManager.Instance.OpenParentalPasswordPopup(() => { HandleCategoryClick(); });
        }
        else
        {
            HandleCategoryClick();
        }
    }

    void HandleCategoryClick()
    {
        DetailManager detailM = DetailManager.Instance;

        // The panel is shared with the full screen live player, whose own list takes the category
        // while it is open.
        if (detailM.fsLiveTvPlayer.gameObject.activeSelf)
        {
            Debug.Log("Category Button Click On Full Screen Player");
            detailM.fsLiveTvPlayer.SetContentScrollOnFS(categoryData.category_id);
        }
        else
        {
            Debug.Log("Category Button Click");
            detailM.SetContentBtnScroll(categoryData.category_id);
            detailM.AfterChangeCategoryFromAllCategoryPanel();
        }
    }

    public void SetCategoryValue(CategoryDataClass cat)
    {
        categoryData = cat;
        categoryName.text = cat.category_name ?? "";
        categoryCount.text = cat.contentCount.ToString();
        RefreshCellView();
    }

    /// <summary>
    /// Recomputes the highlight of the open category and the lock, which settings may have
    /// changed since the list was built.
    /// </summary>
    public override void RefreshCellView()
    {
        if (categoryData == null)
        {
            return;
        }

        DetailManager detailM = DetailManager.Instance;
        string openCategory = detailM.fsLiveTvPlayer.gameObject.activeSelf ? detailM.fsLiveTvPlayer.openCategoryOnFS : detailM.openCategoryOnDetail;
        categoryName.color = categoryData.category_id == openCategory ? ScreenManager.Instance.theme3Color : new Color32(255, 255, 255, 255);

        if (lockIcon != null)
        {
            lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryData.category_id));
        }
        base.RefreshCellView();
    }

    private void OnDestroy()
    {
        categoryButton.onClick.RemoveListener(OnButtonClick);
        categoryData = null;
        categoryName.text = categoryCount.text = "";
        Destroy(gameObject);
    }
}
