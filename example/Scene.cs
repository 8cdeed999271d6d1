using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part of the scene file: the manager components on root objects, the database, the language
/// files, the scrollers with the cell prefabs they clone, and the shapes (children, array sizes) the code
/// reaches into. Every other reference gets the engine stand-in's blank placeholder.
/// </summary>
public static class Scene
{
    public static string RebrandCode;

    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private static readonly Type[] Managers =
    {
        typeof(EventSystem), typeof(LocalDB), typeof(ScreenLoader), typeof(ToastMessage), typeof(FavHisManager),
        typeof(ScreenManager), typeof(SettingManager), typeof(PurpleLoginManager), typeof(AllLoginManager),
        typeof(PlaylistManager), typeof(ProfileManager), typeof(DataFetchManager), typeof(DeshBoardManager),
        typeof(DetailManager), typeof(FSLiveTvPlayer), typeof(FSMoviePlayer), typeof(FSSeriesPlayer),
        typeof(LiveTvController), typeof(MovieController), typeof(AnnouncementManager), typeof(TvFocusManager),
        typeof(BSDKController), typeof(BrowserBackHandler)
    };

    /// <summary>Each scroller field and the cell its prefab holds.</summary>
    private static readonly (Type owner, string field, Type controller, Type cell)[] Scrollers =
    {
        (typeof(DetailManager), "contentBtnScroll", typeof(DetailContentBtnController), typeof(DetailContentBtn)),
        (typeof(DetailManager), "categoryScroll", typeof(CategoryBtnController), typeof(CategoryBtn)),
        (typeof(DetailManager), "episodeBtnController", typeof(EpisodeBtnController), typeof(EpisodeBtn)),
        (typeof(DetailManager), "catchUpDateScroll", typeof(CatchUpDateBtnController), typeof(CatchUpDateBtn)),
        (typeof(DetailManager), "catchUpDetailScroll", typeof(CatchUpDetailBtnController), typeof(CatchUpDetailBtn)),
        (typeof(FSLiveTvPlayer), "contentBtnScroll", typeof(DetailContentBtnController), typeof(DetailContentBtn)),
        (typeof(FSLiveTvPlayer), "epgListScroll", typeof(EpgListScrollController), typeof(EpgListObj)),
        (typeof(DeshBoardManager), "liveScroll", typeof(LiveMediaScroll), typeof(LiveMediaTile)),
        (typeof(DeshBoardManager), "movieScroll", typeof(MovieMediaScroll), typeof(MovieMediaTile)),
        (typeof(DeshBoardManager), "seriesScroll", typeof(SeriesMediaScroll), typeof(SeriesMediaTile)),
        (typeof(SettingManager), "liveTVParentalCategoryScroll", typeof(ParentalCategoryScroll), typeof(ParentalCategoryButton)),
        (typeof(SettingManager), "moviesParentalCategoryScroll", typeof(ParentalCategoryScroll), typeof(ParentalCategoryButton)),
        (typeof(SettingManager), "seriesParentalCategoryScroll", typeof(ParentalCategoryScroll), typeof(ParentalCategoryButton)),
    };

    /// <summary>Fields whose parent row the code shows and hides.</summary>
    private static readonly (Type owner, string field)[] InRows =
    {
        (typeof(PurpleLoginManager), "firstName"), (typeof(DetailManager), "movieRateingImage"),
        (typeof(DetailManager), "seriesRateingImage"), (typeof(FSLiveTvPlayer), "proNameText")
    };

    public static void Build(string sceneName)
    {
        var placed = new List<Component>();
        foreach (Type type in Managers)
        {
            placed.Add(new GameObject(type.Name).AddComponent(type));
        }
        T Get<T>() where T : Component => placed.OfType<T>().First();

        foreach ((Type owner, string field, Type controller, Type cell) in Scrollers)
        {
            Component scroller = Child(placed.First(owner.IsInstanceOfType), field).AddComponent(controller);
            Set(scroller, "cellViewPrefab", Shaped(Engine.CreatePrefab(cell.Name, cell).GetComponent(cell)));
            Set(placed.First(owner.IsInstanceOfType), field, scroller);
            placed.Add(scroller);
        }

        var languageCodes = (List<string>)Field(Get<SettingManager>(), "languageCodeForTime").GetValue(Get<SettingManager>());
        Set(Get<SettingManager>(), "languageJsonFile", languageCodes.Select(Language).ToList());
        Set(Get<ScreenManager>(), "languageOnImage", languageCodes.Select(c => Choice(Get<ScreenManager>(), c)).ToArray());
        Set(Get<SettingManager>(), "languageOnImage", languageCodes.Select(c => Choice(Get<SettingManager>(), c)).ToArray());
        Set(Get<ScreenManager>(), "deviceTypeOnImage", new[] { Choice(Get<ScreenManager>(), "TV"), Choice(Get<ScreenManager>(), "Mobile") });
        Set(Get<SettingManager>(), "allSettingButton", Enumerable.Range(0, 14).Select(i => Tree(Get<SettingManager>(), "SettingButton" + i, true, 3)).ToList());
        Set(Get<SettingManager>(), "allSettingPanel", Enumerable.Range(0, 14).Select(i => Tree(Get<SettingManager>(), "SettingPanel" + i, false, 9, 2, 2)).ToList());
        Set(Get<DeshBoardManager>(), "dataScrollButtons", Enumerable.Range(0, 4).Select(i => ButtonShape(Get<DeshBoardManager>(), "DataScrollButton" + i)).ToList());

        ScreenManager screenManager = Get<ScreenManager>();
        if (!string.IsNullOrEmpty(RebrandCode))
        {
            screenManager.isReBrand = true;
            screenManager.reBrandCode = RebrandCode;
        }
        foreach (string text in new[] { "purpleConsentText", "hgConsentText" })
        {
            var links = Child(screenManager, text).AddComponent<TextClickHandler>();
            Set(screenManager, text, Set(links, "text", links.gameObject.AddComponent<TextMeshProUGUI>()));
        }
        foreach ((Type owner, string field) in InRows)
        {
            Component c = placed.First(owner.IsInstanceOfType);
            FieldInfo f = Field(c, field);
            f.SetValue(c, Child(Child(c, field + "Row").transform, field).AddComponent(f.FieldType));
        }
        var chName = Child(Get<DetailManager>(), "chName");
        Set(Get<DetailManager>(), "chName", chName.AddComponent<TextMeshProUGUI>());
        chName.AddComponent<MarqueeText>();

        foreach (Component c in placed)
        {
            Shaped(c);
        }
    }

    #region Shapes

    /// <summary>Gives the empty references of an app component the shapes the code reaches into.</summary>
    private static T Shaped<T>(T component) where T : Component
    {
        foreach (FieldInfo f in SerializedFields(component.GetType()))
        {
            if (f.GetValue(component) is UnityEngine.Object o && o) continue;
            string name = f.Name.ToLowerInvariant();
            Type t = f.FieldType;
            if (t == typeof(TMP_InputField)) f.SetValue(component, InputShape(component, f.Name));
            else if (t == typeof(Button)) f.SetValue(component, ButtonShape(component, f.Name));
            else if (t == typeof(RawImage)) f.SetValue(component, VideoShape(component, f.Name).GetComponent<RawImage>());
            else if (t == typeof(VLCPlayerExample)) f.SetValue(component, VideoShape(component, f.Name).AddComponent<VLCPlayerExample>());
            else if (t == typeof(RectTransform) && name.Contains("prefab")) f.SetValue(component, Child(component, f.Name).transform);
            else if (t == typeof(GameObject) && name.EndsWith("onimage")) f.SetValue(component, Choice(component, f.Name));
            else if (t == typeof(GameObject) && !name.Contains("prefab") && (name.Contains("popup") || name.Contains("panel"))) f.SetValue(component, Tree(component, f.Name, false, 3));
        }
        return component;
    }

    private static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
            {
                if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))) yield return f;
            }
        }
    }

    private static GameObject Child(Component owner, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner.transform);
        return go;
    }

    /// <summary>An option button (an Image) whose "on" mark is the child returned.</summary>
    private static GameObject Choice(Component owner, string name)
    {
        GameObject option = Child(owner, name);
        option.AddComponent<Image>();
        var on = new GameObject(name + "On");
        on.transform.SetParent(option.transform);
        on.AddComponent<Image>();
        return on;
    }

    /// <summary>A panel with children (each an Image and a text) as deep as the widths given.</summary>
    private static GameObject Tree(Component owner, string name, bool active, params int[] widths)
    {
        GameObject root = Child(owner, name);
        AddChildren(root.transform, widths, 0);
        root.SetActive(active);
        return root;
    }

    private static void AddChildren(Transform parent, int[] widths, int level)
    {
        if (level >= widths.Length) return;
        for (int i = 0; i < widths[level]; i++)
        {
            var child = new GameObject(parent.name + "." + i);
            child.transform.SetParent(parent);
            child.AddComponent<Image>();
            child.AddComponent<TextMeshProUGUI>();
            AddChildren(child.transform, widths, level + 1);
        }
    }

    /// <summary>A button (an Image) with an icon (an Image) and a label (a text).</summary>
    private static Button ButtonShape(Component owner, string name)
    {
        GameObject go = Child(owner, name);
        go.AddComponent<Image>();
        AddChildren(go.transform, new[] { 2 }, 0);
        return go.AddComponent<Button>();
    }

    /// <summary>An input field: its text area, then the eye button (an Image) with its icon (an Image).</summary>
    private static TMP_InputField InputShape(Component owner, string name)
    {
        GameObject go = Child(owner, name);
        var area = new GameObject("Text Area");
        area.transform.SetParent(go.transform);
        area.AddComponent<TextMeshProUGUI>();
        var eye = new GameObject("Eye");
        eye.transform.SetParent(go.transform);
        eye.AddComponent<Image>();
        var icon = new GameObject("Icon");
        icon.transform.SetParent(eye.transform);
        icon.AddComponent<Image>();
        return go.AddComponent<TMP_InputField>();
    }

    private static GameObject VideoShape(Component owner, string name)
    {
        GameObject go = Child(owner, name);
        go.AddComponent<RawImage>();
        go.AddComponent<AspectRatioFitter>();
        return go;
    }

    #endregion

    private static TextAsset Language(string code)
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Languages");
        string file = Path.Combine(folder, code + ".json");
        var asset = new TextAsset(File.ReadAllText(File.Exists(file) ? file : Path.Combine(folder, "en.json")));
        asset.name = code;
        return asset;
    }

    private static FieldInfo Field(Component target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    private static T Set<T>(Component target, string field, T value)
    {
        Field(target, field).SetValue(target, value);
        return value;
    }
}
