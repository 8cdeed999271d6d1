/*
 * Shows one category in the parental-control settings list, with a lock icon that reflects
 * SettingManager's stored lock state. SetValue binds the category each time the row is reused. A
 * click toggles the lock for that category id, then reads the state again to update the icon.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ParentalCategoryButton : EnhancedScrollerCellView
{
    CategoryDataClass categoryData;

    [Header("Components")]
    [SerializeField] private Button categoryButton;
    [SerializeField] private TMP_Text categoryName;
    [SerializeField] private GameObject lockIcon;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        categoryButton.onClick.AddListener(OnCategoryBtnClick);
    }
    private void OnCategoryBtnClick()
    {
        // Without a lock icon the click does nothing, so a row whose icon is missing cannot change
        // the lock state.
        if (lockIcon != null)
        {
            Debug.Log("Parental Category Button On Click");
            if (SettingManager.Instance.IsCategoryLocked(categoryData.category_id))
            {
                SettingManager.Instance.UnlockCategory(categoryData.category_id);
            }
            else
            {
                SettingManager.Instance.LockCategory(categoryData.category_id);
            }
            lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryData.category_id));
        }
    }

    public void SetValue(CategoryDataClass cat)
    {
        categoryData = cat;
        // A null name shows as empty text.
        categoryName.text = cat.category_name ?? "";
        if (lockIcon != null)
        {
            lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(cat.category_id));
        }
    }
    private void OnDestroy()
    {
        categoryButton.onClick.RemoveListener(OnCategoryBtnClick);
        categoryData = null;
        categoryName.text = "";
        Destroy(gameObject);
    }
}
