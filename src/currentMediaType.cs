/// <summary>
/// The dashboard tab that is open.
/// </summary>
public enum currentMediaType
{
    None,
    LiveTv,
    Movies,
    Series,
    CatchUp
}
