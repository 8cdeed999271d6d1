/// <summary>
/// Which theme material a focus highlight takes its colour from.
/// </summary>
public enum ThemeTarget
{
    theme0,
    theme1,
    theme2,
    theme3
}
