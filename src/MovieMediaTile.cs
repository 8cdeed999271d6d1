using UnityEngine;

/// <summary>
/// Dashboard tile for one movie. A click opens the movie in the detail screen.
/// </summary>
public class MovieMediaTile : MediaTile
{
    private MovieContentDataClass movieContent;

    /// <summary>
    /// Same path as a second press of the Movies tab, for this tile's movie: a movie of a locked
    /// category shows the lock panel instead of its details.
    /// </summary>
    protected override void OnButtonClick()
    {
        Debug.Log("Movie Media Tile Click");
        DetailManager detailM = DetailManager.Instance;
        DeshBoardManager.Instance.Pause_Play_BackPlayer(0);

        if (SettingManager.Instance.IsCategoryLocked(CategoryOf(movieContent.category_id, movieContent.categories)))
        {
            detailM.OnMovieButtonClickForParental();
        }
        else
        {
            detailM.OnMovieButtonClick(movieContent);
        }
        detailM.SetContentBtnScroll("-1");
    }

    protected override bool IsFavorite()
    {
        return movieContent != null && FavHisManager.Instance.IsFavorite("movie", movieContent.stream_id);
    }

    public void SetMovieTile(MovieContentDataClass movie)
    {
        movieContent = movie;
        SetTile(movie.name, movie.stream_icon);
    }
}
