using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the announcements list: title, date, short text and picture. A click opens the
/// announcement in AnnouncementManager's panel.
/// </summary>
public class AnnounceObj : MonoBehaviour
{
    private AnnounceDataClass announceData;

    [SerializeField] private Button announceButton;
    [SerializeField] private Image announceImage;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text dateText;
    [SerializeField] private TMP_Text shortDecText;

    void Start()
    {
        announceButton.onClick.AddListener(OnAnnounceButtonClick);
    }

    void OnAnnounceButtonClick()
    {
        Debug.Log("Announcement Click");
        // The panel shows the row's picture; it is null while the picture is still loading or
        // failed to load.
        AnnouncementManager.Instance.Button_OpenAnnouncePanel(announceImage.enabled ? announceImage.sprite : null, announceData);
    }

    /// <summary>
    /// Rows are pooled, so every field a previous announcement set is overwritten here.
    /// </summary>
    public void SetData(AnnounceDataClass data)
    {
        announceData = data;
        titleText.text = data.title ?? "";
        dateText.text = data.created_at ?? "";
        shortDecText.text = data.short_description ?? "";

        // Hidden first so a reused row never shows the previous picture; a null sprite keeps it
        // hidden.
        announceImage.enabled = false;
        announceImage.sprite = null;
        ImageCacheManager.GetImage(data.image, sprite =>
        {
            if (sprite != null && announceData == data)
            {
                announceImage.sprite = sprite;
                announceImage.enabled = true;
            }
        });
    }

    void OnDestroy()
    {
        if (announceButton != null)
        {
            announceButton.onClick.RemoveListener(OnAnnounceButtonClick);
        }
    }
}
