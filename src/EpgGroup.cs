using System.Collections.Generic;

/// <summary>
/// The catch-up guide entries of one day; date is "dd-MM-yyyy", or "Unknown" when the entry times
/// cannot be read.
/// </summary>
[System.Serializable]
public class EpgGroup
{
    public string date;
    public List<EpgDataClass> epgs = new List<EpgDataClass>();
}
