/*
 * Shows one series episode as a tile with a "S<season> E<number> <title>" label and a cover image
 * loaded through ImageCacheManager. SetEpisodeDetail stores the episode and restarts SetDetail,
 * which fills the label, hides the old image and requests the new one. The image callback accepts
 * the sprite only if the tile still shows the same episode, then sizes it with FitImageToFill. A
 * click hands the stored episode to DetailManager.Button_PlaySeries.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class EpisodeBtn : EnhancedScrollerCellView
{
    private EpisodeDataClass episodeData;

    [Header("Components")]
    [SerializeField] private Button episodeButton;
    [SerializeField] private Image episodeImage;
    [SerializeField] private TMP_Text episodeNameText;

    private DetailManager detailManager;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        episodeButton.onClick.AddListener(OnButtonClick);
    }
    /// <summary>
    /// detailManager is assigned in SetDetail, so it is null if the tile is clicked before its
    /// first bind.
    /// </summary>
    private void OnButtonClick()
    {
        Debug.Log("Episode Button Click");
        detailManager.Button_PlaySeries(episodeData);
    }


    public void SetEpisodeDetail(EpisodeDataClass ep)
    {
        episodeData = ep;
        // Stops the coroutine started for the entry this recycled tile showed before; a download
        // it started still calls back, and SetDetail drops a sprite that is not for this entry.
        StopAllCoroutines();
        StartCoroutine(SetDetail());
    }

    private IEnumerator SetDetail()
    {
        episodeNameText.text = $"S{episodeData.season} E{episodeData.episode_num} {episodeData.title}";
        detailManager = DetailManager.Instance;

        // Hidden until the new sprite arrives, so a reused tile does not keep showing the previous
        // episode's image.
        episodeImage.enabled = false;

        EpisodeDataClass requested = episodeData;
        ImageCacheManager.GetImage(episodeData.info.movie_image, (sprite) =>
            {
                if (sprite != null && requested == episodeData)
                {
                    episodeImage.sprite = sprite;
                    episodeImage.enabled = true;
                    FitImageToFill();
                }
            }
        );
        yield return null;
    }

    /// <summary>
    /// Scales the sprite to cover a 216 by 311 area: a wider image is fitted to the 311 height and
    /// a taller one to the 216 width. For example, a 400 by 300 sprite has a ratio of 1.33, above
    /// 0.69, so it scales by 311/300 to about 415 by 311.
    /// </summary>
    public void FitImageToFill()
    {
        float originalWidth = episodeImage.sprite.rect.width;
        float originalHeight = episodeImage.sprite.rect.height;
        float aspectRatio = originalWidth / originalHeight;
        float targetAspectRatio = 216f / 311f;

        float scale;
        if (aspectRatio > targetAspectRatio)
        {
            scale = 311f / originalHeight;
        }
        else
        {
            scale = 216f / originalWidth;
        }

        Vector2 newSize = new Vector2(originalWidth, originalHeight) * scale;
        episodeImage.rectTransform.sizeDelta = newSize;

        episodeImage.rectTransform.anchoredPosition = Vector2.zero;
    }


    private void OnDestroy()
    {
        episodeButton.onClick.RemoveListener(OnButtonClick);
        episodeData = null;
        episodeNameText.text = "";
        Destroy(gameObject);
    }

}
