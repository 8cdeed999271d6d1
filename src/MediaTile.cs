using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dashboard tile: picture, name and favourite mark. The tile of each kind says what a click opens.
/// </summary>
public abstract class MediaTile : EnhancedScrollerCellView
{
    [Header("Components")]
    [SerializeField] private Button tileButton;
    [SerializeField] private Image tileImage;
    [SerializeField] private TMP_Text tileName;
    [SerializeField] private GameObject favIcon;

    private string imageUrl;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        tileButton.onClick.AddListener(OnButtonClick);
    }

    protected abstract void OnButtonClick();

    protected abstract bool IsFavorite();

    protected void SetTile(string name, string url)
    {
        tileName.text = name ?? "";
        imageUrl = url;

        // Hidden until the picture arrives so a reused tile never shows the previous one; stays
        // hidden when loading gives null.
        tileImage.enabled = false;
        ImageCacheManager.GetImage(url, (sprite) =>
        {
            if (sprite != null && imageUrl == url)
            {
                tileImage.sprite = sprite;
                tileImage.enabled = true;
            }
        });

        RefreshCellView();
    }

    /// <summary>
    /// The category a lock is checked on, as the dashboard tabs pick it.
    /// </summary>
    protected static string CategoryOf(string categoryId, List<int> categories)
    {
        if (!string.IsNullOrEmpty(categoryId))
        {
            return categoryId;
        }
        return categories.Count > 0 ? categories[0].ToString() : string.Empty;
    }

    /// <summary>
    /// Called on RefreshActiveCellViews after a favourite changes.
    /// </summary>
    public override void RefreshCellView()
    {
        if (favIcon != null)
        {
            favIcon.SetActive(IsFavorite());
        }
        base.RefreshCellView();
    }

    private void OnDestroy()
    {
        tileButton.onClick.RemoveListener(OnButtonClick);
        tileName.text = "";
        Destroy(gameObject);
    }
}
