/*
 * Serializable containers for a list of localization entries, each pairing an original string with
 * its translation.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class AllTranslateData
{

    public LocalizationItem[] items;

}

[Serializable]
public class LocalizationItem
{
    public string original;
    public string translate;
}
