using UnityEngine;

/// <summary>
/// The web build's database, referenced by LocalDB.
/// </summary>
public class LocalDBForWeb : MonoBehaviour
{
}
