using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dashboard tile for one movie: poster, name and favourite mark. A click opens the movie in the
/// detail screen.
/// </summary>
public class MovieMediaTile : EnhancedScrollerCellView
{
    private MovieContentDataClass movieContent;

    [Header("Components")]
    [SerializeField] private Button tileButton;
    [SerializeField] private Image tileImage;
    [SerializeField] private TMP_Text tileName;
    [SerializeField] private GameObject favIcon;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        tileButton.onClick.AddListener(OnButtonClick);
    }

    /// <summary>
    /// Same path as a second press of the Movies tab, for this tile's movie: a movie of a locked
    /// category shows the lock panel instead of its details.
    /// </summary>
    private void OnButtonClick()
    {
        Debug.Log("Movie Media Tile Click");
        DetailManager detailM = DetailManager.Instance;
        DeshBoardManager.Instance.Pause_Play_BackPlayer(0);

        string catId = string.Empty;
        if (!string.IsNullOrEmpty(movieContent.category_id))
        {
            catId = movieContent.category_id;
        }
        else if (movieContent.categories.Count > 0)
        {
            catId = movieContent.categories[0].ToString();
        }

        if (SettingManager.Instance.IsCategoryLocked(catId))
        {
            detailM.OnMovieButtonClickForParental();
        }
        else
        {
            detailM.OnMovieButtonClick(movieContent);
        }
        detailM.SetContentBtnScroll("-1");
    }

    public void SetMovieTile(MovieContentDataClass movie)
    {
        movieContent = movie;
        tileName.text = movie.name ?? "";

        // Hidden until the poster arrives; stays hidden when loading gives null.
        tileImage.enabled = false;
        ImageCacheManager.GetImage(movie.stream_icon, (sprite) =>
        {
            if (sprite != null && movieContent == movie)
            {
                tileImage.sprite = sprite;
                tileImage.enabled = true;
            }
        });

        RefreshCellView();
    }

    /// <summary>
    /// Called on RefreshActiveCellViews after a favourite changes.
    /// </summary>
    public override void RefreshCellView()
    {
        if (movieContent != null && favIcon != null)
        {
            favIcon.SetActive(FavHisManager.Instance.IsFavorite("movie", movieContent.stream_id));
        }
        base.RefreshCellView();
    }

    private void OnDestroy()
    {
        tileButton.onClick.RemoveListener(OnButtonClick);
        movieContent = null;
        tileName.text = "";
        Destroy(gameObject);
    }
}
