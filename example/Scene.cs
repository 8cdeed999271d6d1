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
    /// <summary>
    /// Set by Host.Start before the scene is built. It is read only during Build.
    /// </summary>
    public static string RebrandCode;

    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>The root objects, updated in this order: SettingManager comes after the dashboard and detail
    /// managers, so the Escape that leaves settings is not taken again by the screen it returns to.</summary>
    private static readonly Type[] Managers =
    {
        typeof(EventSystem), typeof(LocalDB), typeof(ScreenLoader), typeof(ToastMessage), typeof(FavHisManager),
        typeof(ScreenManager), typeof(PurpleLoginManager), typeof(AllLoginManager),
        typeof(PlaylistManager), typeof(ProfileManager), typeof(DataFetchManager), typeof(DeshBoardManager),
        typeof(DetailManager), typeof(SettingManager), typeof(FSLiveTvPlayer), typeof(FSMoviePlayer), typeof(FSSeriesPlayer),
        typeof(AnnouncementManager), typeof(TvFocusManager),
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

    /// <summary>
    /// Order matters throughout: Shaped fills only references that are still empty, so every
    /// specific shape must be assigned before the final Shaped pass.
    /// </summary>
    public static void Build(string sceneName)
    {
        var placed = new List<Component>();
        foreach (Type type in Managers)
        {
            placed.Add(new GameObject(type.Name).AddComponent(type));
        }
        // The first placed component of T. The managers come first in the list, so they win over
        // components added later.
        T Get<T>() where T : Component => placed.OfType<T>().First();

        foreach ((Type owner, string field, Type controller, Type cell) in Scrollers)
        {
            // Each scroller sits on a child named after its field. Its prefab's cell is shaped
            // before the scroller is stored on its owner.
            Component scroller = Child(placed.First(owner.IsInstanceOfType), field).AddComponent(controller);
            Set(scroller, "cellViewPrefab", Shaped(Engine.CreatePrefab(cell.Name, cell).GetComponent(cell)));
            Set(placed.First(owner.IsInstanceOfType), field, scroller);
            placed.Add(scroller);
        }

        // The language files and on-images are built from SettingManager's own code list, so entry
        // i of each belongs to code i.
        var languageCodes = (List<string>)Field(Get<SettingManager>(), "languageCodeForTime").GetValue(Get<SettingManager>());
        Set(Get<SettingManager>(), "languageJsonFile", languageCodes.Select(Language).ToList());
        Set(Get<ScreenManager>(), "languageOnImage", languageCodes.Select(c => Choice(Get<ScreenManager>(), c)).ToArray());
        Set(Get<SettingManager>(), "languageOnImage", languageCodes.Select(c => Choice(Get<SettingManager>(), c)).ToArray());
        // Device options are in the order TV, then Mobile.
        Set(Get<ScreenManager>(), "deviceTypeOnImage", new[] { Choice(Get<ScreenManager>(), "TV"), Choice(Get<ScreenManager>(), "Mobile") });
        // There are 14 active setting buttons with 3 children each. The 14 panels are inactive and
        // 9, 2, 2 deep, which is 9 + 18 + 36 = 63 objects per panel.
        Set(Get<SettingManager>(), "allSettingButton", Enumerable.Range(0, 14).Select(i => Tree(Get<SettingManager>(), "SettingButton" + i, true, 3)).ToList());
        Set(Get<SettingManager>(), "allSettingPanel", Enumerable.Range(0, 14).Select(i => Tree(Get<SettingManager>(), "SettingPanel" + i, false, 9, 2, 2)).ToList());
        // The clock of the top bars: a date text and a time text in a row.
        GameObject clock = Child(Get<DeshBoardManager>(), "Clock");
        Set(Get<SettingManager>(), "dateTexts", new TMP_Text[] { Child(clock.transform, "Date").AddComponent<TextMeshProUGUI>() });
        Set(Get<SettingManager>(), "timeTexts", new TMP_Text[] { Child(clock.transform, "Time").AddComponent<TextMeshProUGUI>() });
        Set(Get<DeshBoardManager>(), "dataScrollButtons", Enumerable.Range(0, 4).Select(i => ButtonShape(Get<DeshBoardManager>(), "DataScrollButton" + i)).ToList());

        ScreenManager screenManager = Get<ScreenManager>();
        // A rebrand applies only when a non-empty code was given.
        if (!string.IsNullOrEmpty(RebrandCode))
        {
            screenManager.isReBrand = true;
            screenManager.reBrandCode = RebrandCode;
        }
        foreach (string text in new[] { "purpleConsentText", "hgConsentText" })
        {
            var links = Child(screenManager, text).AddComponent<TextClickHandler>();
            // Set returns its value, so the handler and the screen manager hold the same text
            // component.
            Set(screenManager, text, Set(links, "text", links.gameObject.AddComponent<TextMeshProUGUI>()));
        }
        foreach ((Type owner, string field) in InRows)
        {
            Component c = placed.First(owner.IsInstanceOfType);
            FieldInfo f = Field(c, field);
            // The field's object is placed under a row named field + "Row", so hiding the row
            // hides the field too.
            f.SetValue(c, Child(Child(c, field + "Row").transform, field).AddComponent(f.FieldType));
        }
        var chName = Child(Get<DetailManager>(), "chName");
        Set(Get<DetailManager>(), "chName", chName.AddComponent<TextMeshProUGUI>());
        chName.AddComponent<MarqueeText>();
        // Each full-screen player holds the overlay that hides its controls, sharing the player's panels.
        foreach (Component fs in new Component[] { Get<FSLiveTvPlayer>(), Get<FSMoviePlayer>(), Get<FSSeriesPlayer>() })
        {
            // The live player gets a LiveTvController. The movie and series players each get a
            // MovieController.
            Component controls = fs.gameObject.AddComponent(fs is FSLiveTvPlayer ? typeof(LiveTvController) : typeof(MovieController));
            Set(controls, "hideDelay", 5f);
            // Set returns its value, so the player and its controls share one panel object.
            Set(controls, "controllerPanel", Set(fs, "controllerObj", Child(fs, "controllerObj")));
            Set(controls, "trackGroup", Set(fs, "trackGroup", Tree(fs, "trackGroup", false, 3)));
            placed.Add(controls);
        }
        // This needs the LiveTvController that the loop above placed.
        Set(Get<LiveTvController>(), "contentScroll", Set(Get<FSLiveTvPlayer>(), "contentBtnScrollObj", Child(Get<FSLiveTvPlayer>(), "contentBtnScrollObj")));
        Set(Get<LiveTvController>(), "epgListObj", Set(Get<FSLiveTvPlayer>(), "epgListScrollObj", Child(Get<FSLiveTvPlayer>(), "epgListScrollObj")));
        GameObject seasonBtn = Engine.CreatePrefab("SeasonBtn", typeof(Image), typeof(Button));
        // The season button prefab gets one child.
        AddChildren(seasonBtn.transform, new[] { 1 }, 0);
        Set(Get<DetailManager>(), "seasonBtnPrefab", seasonBtn);

        // TvShapes runs before the general pass so its own shapes are the ones kept.
        TvShapes(placed);

        foreach (Component c in placed)
        {
            // This pass also covers the scrollers and player controls added to the list above.
            Shaped(c);
        }

        // The full-screen players are overlays that the detail screen opens and closes.
        foreach (Type player in new[] { typeof(FSLiveTvPlayer), typeof(FSMoviePlayer), typeof(FSSeriesPlayer) })
        {
            placed.First(player.IsInstanceOfType).gameObject.SetActive(false);
        }
    }

    #region Android TV

    /// <summary>The TV parts: the login forms' controls are the ones TvFocusManager navigates (each with its focus
    /// mark and its button's listener, inputs with their Escape blocker); the panels that pick a control when they
    /// open; the exit popup's buttons; the detail list that keeps the selected cell in view; the announcements list
    /// inside the announcement screen that scrolls on the wheel and the arrow keys.</summary>
    private static void TvShapes(List<Component> placed)
    {
        T Get<T>() where T : Component => placed.OfType<T>().First();
        T Value<T>(Component c, string field) => (T)Field(c, field).GetValue(c);
        // These managers are shaped first so their inputs and buttons exist before Value reads
        // them.
        ScreenManager screen = Shaped(Get<ScreenManager>());
        PurpleLoginManager purple = Shaped(Get<PurpleLoginManager>());
        AllLoginManager all = Shaped(Get<AllLoginManager>());
        TvFocusManager tv = Get<TvFocusManager>();

        Button MadeButton(Component owner, string field, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            Button button = ButtonShape(owner, field);
            button.transform.SetParent(parent);
            button.onClick.AddListener(onClick);
            Set(owner, field, button.gameObject);
            return button;
        }
        Button Eye(TMP_InputField input)
        {
            // Child 1 is the "Eye" object, because InputShape adds the text area first. This holds
            // only for inputs built by InputShape.
            Button eye = input.transform.GetChild(1).gameObject.AddComponent<Button>();
            eye.onClick.AddListener(() => screen.EyeButton(input));
            return eye;
        }

        foreach (string f in new[] { "firstName", "lastName", "email", "password", "confirmPassword" })
        {
            // These map to field names such as "p_emailInput".
            Set(tv, "p_" + f + "Input", Value<TMP_InputField>(purple, f));
        }
        Set(tv, "p_passwordEyeBtn", Eye(Value<TMP_InputField>(purple, "password")));
        Set(tv, "p_confirmPasswordEyeBtn", Eye(Value<TMP_InputField>(purple, "confirmPassword")));
        // The owner's field holds the GameObject, while the focus manager gets the Button.
        Set(tv, "p_forgotPasswordBtn", MadeButton(purple, "forgetPassword", purple.transform, purple.Button_ForgetPassword));
        Set(tv, "p_submitBtn", MadeButton(purple, "submitButton", purple.transform, purple.Button_Submit));
        GameObject purpleScreen = Child(screen, "purpleLogInScreen");
        purpleScreen.SetActive(false);
        screen.purpleLogInScreen = purpleScreen;
        var firstOnLogin = purpleScreen.AddComponent<TvButtonSelected>();
        Set(firstOnLogin, "firstSelected", Value<TMP_InputField>(purple, "email").gameObject);
        // Both the first and the last selection point at the email input.
        Set(firstOnLogin, "lastSelected", Value<TMP_InputField>(purple, "email").gameObject);

        // The playlist form: its fields sit in loginField (in loginPanel), whose first active control is picked.
        GameObject form = Child(all, "loginField");
        // loginPanel exists by now because Shaped gave it a 3-child tree, as its name contains
        // "panel".
        form.transform.SetParent(Value<GameObject>(all, "loginPanel").transform);
        form.SetActive(false);
        Set(all, "loginField", form);
        form.AddComponent<TvButtonSelected>();
        Set(form.GetComponent<TvButtonSelected>(), "alwaysFirst", true);
        foreach (string f in new[] { "playlistNameInput", "usernameInput", "passwordInput", "urlInput" })
        {
            // The inputs are moved into the form so they show and hide with it.
            Value<TMP_InputField>(all, f).transform.SetParent(form.transform);
        }
        Set(tv, "al_playlistNameInput", Value<TMP_InputField>(all, "playlistNameInput"));
        Set(tv, "al_usernameInput", Value<TMP_InputField>(all, "usernameInput"));
        Set(tv, "al_passwordInput", Value<TMP_InputField>(all, "passwordInput"));
        Set(tv, "al_PasswordEyeBtn", Eye(Value<TMP_InputField>(all, "passwordInput")));
        Set(tv, "al_URLInput", Value<TMP_InputField>(all, "urlInput"));
        Set(tv, "al_submitBtn", MadeButton(all, "submitButton", form.transform, all.Button_Submit));
        Set(tv, "al_changeCodeBtn", MadeButton(all, "changeCodeButton", form.transform, all.Button_ChangeCode));
        Set(tv, "al_LoginBtn", MadeButton(all, "loginCodeButton", form.transform, all.Button_LoginCode));

        // The login and register tabs and Skip are the focus manager's own buttons.
        Shaped(tv);
        // Shaped(tv) runs after the p_ and al_ fields are set, so it creates only those still
        // empty, such as these three buttons.
        Value<Button>(tv, "p_loginBtn").onClick.AddListener(() => purple.Button_Login_Register(0));
        Value<Button>(tv, "p_registerBtn").onClick.AddListener(() => purple.Button_Login_Register(1));
        Value<Button>(tv, "p_skipBtn").onClick.AddListener(purple.Button_Skip);

        // This also covers the buttons Shaped(tv) just created.
        foreach (FieldInfo f in SerializedFields(typeof(TvFocusManager)))
        {
            if (f.GetValue(tv) is Selectable control)
            {
                Focus(control);
                if (control is TMP_InputField) control.gameObject.AddComponent<TvInputFieldEscapeBlocker>();
            }
        }

        // The exit popup picks Cancel; left and right move between its buttons.
        Button yes = Value<Button>(screen, "popupYesButton");
        Button no = Value<Button>(screen, "popupNoButton");
        Focus(yes);
        Focus(no);
        // Navigation is explicit: only right from Yes and left from No lead anywhere.
        yes.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnRight = no };
        no.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnLeft = yes };
        var popupSelection = Value<GameObject>(screen, "exitPopup").AddComponent<TvButtonSelected>();
        Set(popupSelection, "IsPopup", true);
        Set(popupSelection, "firstSelectedInPopup", no.gameObject);

        var contentList = Value<DetailContentBtnController>(Get<DetailManager>(), "contentBtnScroll");
        // Set returns the new scroller, so the focus handler gets the same instance.
        var contentScroller = Set(contentList, "scroller", Child(contentList, "scroller").AddComponent<EnhancedScroller>());
        Set(contentList.gameObject.AddComponent<ScrollFocusHandler>(), "scroller", contentScroller);
        // The prefab was shaped in the scroller loop of Build, so its content button exists here.
        Set(Focus(Value<Button>(contentList.cellViewPrefab, "contentButton")), "IsDetailContentBtn", true);

        AnnouncementManager announcements = Shaped(Get<AnnouncementManager>());
        GameObject announcementScreen = Set(screen, "announcementScreen", Child(screen, "announcementScreen"));
        announcementScreen.SetActive(false);
        ScrollRect list = Set(announcements, "announceScroll", Child(announcementScreen.transform, "announceScroll").AddComponent<ScrollRect>());
        // The position is half of 1920 by 1080.
        list.transform.localPosition = new Vector3(960, 540, 0);
        ((RectTransform)list.transform).sizeDelta = list.viewport.sizeDelta = new Vector2(1920, 1080);
        // The content is three viewports tall, 3 × 1080 = 2880, which leaves 1800 to scroll.
        list.content.sizeDelta = new Vector2(1920, 2880);
        var wheel = list.gameObject.AddComponent<CustomScrollOnMouseWheel>();
        Set(wheel, "scrollRect", list);
        Set(wheel, "preventFromThisObj", new List<GameObject> { Value<GameObject>(announcements, "openAnnouncePanel") });
    }

    /// <summary>A control's focus mark: a hidden Image child that TvButtonFocus shows while the control is selected.</summary>
    private static TvButtonFocus Focus(Selectable control)
    {
        var mark = new GameObject("Focus");
        mark.transform.SetParent(control.transform);
        // The mark starts hidden.
        mark.AddComponent<Image>().enabled = false;
        var focus = control.gameObject.AddComponent<TvButtonFocus>();
        Set(focus, "focusImage", mark.GetComponent<Image>());
        return focus;
    }

    #endregion

    #region Shapes

    /// <summary>Gives the empty references of an app component the shapes the code reaches into.</summary>
    private static T Shaped<T>(T component) where T : Component
    {
        foreach (FieldInfo f in SerializedFields(component.GetType()))
        {
            // References already set are left as they are. Unity's bool test counts a destroyed
            // object as empty.
            if (f.GetValue(component) is UnityEngine.Object o && o) continue;
            // Name matching ignores case, so "languageOnImage" matches "onimage".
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
        // The walk stops at MonoBehaviour, so Unity's own fields are never touched.
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
            {
                // Readonly fields are skipped, as are fields neither public nor marked
                // [SerializeField], and any marked [NonSerialized].
                if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))) yield return f;
            }
        }
    }

    private static GameObject Child(Component owner, string name)
    {
        // Every call makes a new object, so two calls with one name give two children.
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
        // Activity is set after the children are added. Widths (3) give 3 children, and (9, 2, 2)
        // give 63 objects.
        root.SetActive(active);
        return root;
    }

    private static void AddChildren(Transform parent, int[] widths, int level)
    {
        if (level >= widths.Length) return;
        for (int i = 0; i < widths[level]; i++)
        {
            // Names follow the path, for example "trackGroup.0.1".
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
        // Child order matters: the eye must be child 1 for the eye button wiring.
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
        // A missing language file falls back to en.json. If that is missing too, ReadAllText
        // throws.
        var asset = new TextAsset(File.ReadAllText(File.Exists(file) ? file : Path.Combine(folder, "en.json")));
        // The asset is named after the requested code even when the English text is used.
        asset.name = code;
        return asset;
    }

    private static FieldInfo Field(Component target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            // DeclaredOnly on each base type finds private fields of base classes.
            FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    private static T Set<T>(Component target, string field, T value)
    {
        Field(target, field).SetValue(target, value);
        // The value is returned so one object can be assigned to several fields in one expression.
        return value;
    }
}
