/*
 * Drives the login screen, where a user adds or edits a playlist by one of several routes: server
 * credentials, a playlist URL, a token login, a login code, a device activation code, a device id
 * and key, or a QR code. Button handlers pick a route and reconfigure one shared form. Submit then
 * validates the input against the remote server through SDKTest.SendApiRequest callbacks. A
 * successful result becomes a PlaylistDataClass that SavePlaylist writes to LocalDB or sends to
 * the cloud through PlaylistManager. The fields loginType, isPlaylistEdit, playlistForEdit and
 * codeDataParse carry state from one handler to the next, so the opening call for a route must run
 * before its submit or retry handlers.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using EnhancedUI.EnhancedScroller;
using EnhancedUI;
using DG.Tweening;

/// <summary>
/// Single scene component that owns every login panel. Network results come back through callbacks
/// on the main thread, so handlers read the input fields as they are when the reply arrives, not as
/// they were when it was sent.
/// </summary>
public class AllLoginManager : MonoBehaviour
{
    // Singleton
    public static AllLoginManager Instance { get; private set; }

    // --- Core References ---
    private ScreenManager screenManager;
    /// <summary>
    /// LocalDB singleton cached in Start; it supplies the stored device id and key and holds every
    /// saved playlist.
    /// </summary>
    private LocalDB purpleDB;
    /// <summary>
    /// Cached in Start; SavePlaylist and the device routes call CreatePlaylistObj on it to rebuild
    /// the playlist view after a change.
    /// </summary>
    private PlaylistManager playlistManager;

    [Space]
    [HideInInspector] public string loginCode = string.Empty;
    /// <summary>
    /// Selects the active form and submit route: 1 goes to ProcessXstream, 2 to ProcessM3U, 4 to
    /// ProcessOnestream and 5 to ProcessLoginWithCode. Any other value makes Button_Submit do
    /// nothing.
    /// </summary>
    private int loginType;
    /// <summary>
    /// True while an existing playlist is being edited. It changes the duplicate-name limit, how
    /// SavePlaylist stores the result and where Back leads.
    /// </summary>
    private bool isPlaylistEdit;

    [Header("For ReBrand")]
    [SerializeField] private Image logoImage;
    [SerializeField] private GameObject purpleText1;
    [SerializeField] private GameObject purpleText2;

    // Known Used Panel Reference
    [Header("Option Panel")]
    [SerializeField] private GameObject optionPanel;
    [SerializeField] private GameObject purpleLoginOption;
    [SerializeField] private GameObject scanQrCodeOption;

    [Header("Login Panel")]
    [SerializeField] private GameObject loginPanel;
    [SerializeField] private GameObject loginField;
    [SerializeField] private TMP_Text loginTitle;
    [SerializeField] private TMP_InputField playlistNameInput;
    [SerializeField] private TMP_Dropdown serverSelectDropdown;
    [SerializeField] private TMP_InputField usernameInput;
    [SerializeField] private TMP_InputField passwordInput;
    [SerializeField] private TMP_InputField urlInput;
    [SerializeField] private GameObject submitButton;
    [SerializeField] private GameObject changeCodeButton;
    [SerializeField] private GameObject loginCodeButton;
    /// <summary>
    /// Objects cycled by the Tab key off Android TV, in list order. Null or inactive entries are
    /// skipped.
    /// </summary>
    [SerializeField] private List<GameObject> tabOrderObjects;

    [Header("Activation Code")]
    [SerializeField] private GameObject activateCodePanel;
    [SerializeField] private TMP_InputField deviceCodeInput;

    [Header("Mac & Key")]
    [SerializeField] private GameObject macKeyPanel;
    [SerializeField] private TMP_Text macKeyNote;
    [SerializeField] private TMP_Text macId_Key;
    [SerializeField] private Button macKeyRetryButton;
    /// <summary>
    /// Copied from LocalDB in Start. Used as mac_id in the device-key and QR requests, as the QR
    /// payload, and as the activateDeviceCode tag on playlists fetched by those routes.
    /// </summary>
    public string deviceID;
    public string deviceKey;

    [Header("Login With QrCode")]
    [SerializeField] private GameObject loginWithQrCodePanel;
    [SerializeField] private QRCodeEncodeController e_qrController;
    [SerializeField] private RawImage qrCodeImage;
    /// <summary>
    /// Keeps the last texture reported by the QR encoder; qrEncodeFinished writes it.
    /// </summary>
    [SerializeField] private Texture2D codeTex;
    [SerializeField] private TMP_Text qrCodeInText;

    // Result Playlist ForEdit Check
    public PlaylistDataClass playlistForEdit
    {
        get;
        private set;
    }

    // Final Code DataClass
    public CodeDataParse codeDataParse { get; private set; }

    /// <summary>
    /// Publishes the instance in Awake so that other scripts can reach it through Instance in their
    /// own Start.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Caches the other singletons here and not in Awake, so that their own Awake has already
    /// assigned them.
    /// </summary>
    private void Start()
    {
        screenManager = ScreenManager.Instance;
        purpleDB = LocalDB.Instance;
        playlistManager = PlaylistManager.Instance;

        // The device id and key come from LocalDB's cache, so the mac-key and QR routes send
        // whatever values LocalDB held when this Start ran.
        deviceID = purpleDB.deviceIDCache;
        deviceKey = purpleDB.deviceKeyCache;
        // Encoding finishes asynchronously, so the texture arrives in qrEncodeFinished after
        // Encode has returned.
        e_qrController.onQREncodeFinished += qrEncodeFinished;

        // Rebranded builds hide the two default title texts; logoImage is replaced later, in
        // ProcessWithReBrandCodeAsync.
        if (screenManager.isReBrand)
        {
            purpleText1.SetActive(false);
            purpleText2.SetActive(false);
        }

    }

    /// <summary>
    /// Position in tabOrderObjects of the last object Tab focused. It is reset to 0 whenever a new
    /// form is shown.
    /// </summary>
    private int currentIndex = 0;

    /// <summary>
    /// All user messages go through here, so each toast shows for 2 seconds.
    /// </summary>
    private void AllLoginToast(string message)
    {
        ToastMessage.ShowToast(message, 2f);
    }

    /// <summary>
    /// Input is polled once per frame, and the platform decides which keys matter.
    /// </summary>
    private void Update()
    {
        // Off Android TV, Tab moves focus through the login form; on TV, focus is driven by
        // TvFocusManager.
        if (!SDKTest.IsAndroidTV())
        {
            HandleTabNavigation();
        }

        // On Android TV the Escape key code carries the remote's Back press.
        if (SDKTest.IsAndroidTV() && Input.GetKeyDown(KeyCode.Escape))
        {
            CheckBackCall();
        }
    }

    /// <summary>
    /// Moves focus to the next active object after currentIndex, wrapping at the end of the list.
    /// With 4 entries, currentIndex 0 and entry 1 inactive, it skips 1 and focuses entry 2. If none
    /// of the others is active, the starting entry is checked last before the loop stops.
    /// </summary>
    private void HandleTabNavigation()
    {
        // Does nothing unless the login panel is showing and Tab went down in this frame.
        if (!loginPanel.activeInHierarchy || !Input.GetKeyDown(KeyCode.Tab))
            return;

        // An empty list would make the modulo below divide by zero.
        if (tabOrderObjects.Count == 0)
            return;

        // The starting index stops the loop after one full lap, so a list whose entries are all
        // inactive cannot loop forever.
        int startIndex = currentIndex;

        do
        {
            currentIndex = (currentIndex + 1) % tabOrderObjects.Count;
            GameObject currentObj = tabOrderObjects[currentIndex];

            if (currentObj != null && currentObj.activeInHierarchy)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(currentObj);

                // Selecting an input field alone does not open it for typing; ActivateInputField
                // puts the caret in it.
                if (currentObj.TryGetComponent(out TMP_InputField inputField))
                {
                    inputField.ActivateInputField();
                }

                break;
            }

        } while (currentIndex != startIndex);
    }

    // Start PurpleLogIn UI
    public void Button_PurpleLoginOption()
    {
        screenManager.SetActiveScreen(screenManager.purpleLogInScreen);
    }

    // Clear All Input
    private void ClearInputs()
    {
        // Resets every field of the shared form, so values from one route never leak into the
        // next.
        playlistNameInput.text = usernameInput.text = passwordInput.text = urlInput.text = deviceCodeInput.text = string.Empty;

        // Puts the two images under the password field's second child back to their initial
        // enabled states and masks the password again, which undoes any reveal toggle from the
        // last session.
        passwordInput.transform.GetChild(1).GetComponent<Image>().enabled = true;
        passwordInput.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
        passwordInput.contentType = TMP_InputField.ContentType.Password;

        // Drops keyboard focus from every field, so no field keeps typing input after the form is
        // reset.
        playlistNameInput.DeactivateInputField();
        usernameInput.DeactivateInputField();
        passwordInput.DeactivateInputField();
        urlInput.DeactivateInputField();
        deviceCodeInput.DeactivateInputField();
    }

    // Start Login UI
    public void StartingFace()
    {
        // Returns to the route chooser with every sub-panel hidden.
        ClearInputs();
        optionPanel.SetActive(true);
        loginPanel.SetActive(false);
        loginField.SetActive(false);
        activateCodePanel.SetActive(false);
        macKeyPanel.SetActive(false);
        loginWithQrCodePanel.SetActive(false);
        // The purpleLoginOption button shows only when SDKTest.HasPurpleLogin is false; the QR
        // option shows only on Android TV.
        purpleLoginOption.SetActive(!SDKTest.HasPurpleLogin());
        scanQrCodeOption.SetActive(SDKTest.IsAndroidTV());
    }

    // Fill All Input Data while Edit Playlist
    private void FillInputsForEditPlaylist(PlaylistDataClass p)
    {
        // Field use depends on loginType. Types 1 and 4 put username, password and server URL into
        // their matching fields. Type 2 puts the playlist URL into usernameInput and the EPG URL
        // into urlInput. Type 5 fills only the name.
        playlistNameInput.text = p.playlist_name;

        if (loginType == 1 || loginType == 4)
        {
            usernameInput.text = p.username;
            passwordInput.text = p.password;
            urlInput.text = p.dns;
        }
        else if (loginType == 2)
        {
            usernameInput.text = p.m3u_url;
            urlInput.text = p.epg;
        }
    }

    // Login Selected
    public void Button_LoginOption(int option)
    {
        // Starts a new playlist for the chosen route, with nothing to edit.
        Button_LoginOptionWithPlaylist(option, null);
    }

    /// <summary>
    /// Configures the shared form for route option. When oldplaylist is given, the form opens
    /// pre-filled in edit mode. Every later submit reads loginType, isPlaylistEdit and
    /// playlistForEdit as set here.
    /// </summary>
    public void Button_LoginOptionWithPlaylist(int option, PlaylistDataClass oldplaylist = null)
    {

        // Toggles the four visible fields in the order: name, usernameInput, passwordInput,
        // urlInput. The parameter names tell which role each field plays in the M3U form.
        void SetInputActive(bool name, bool url, bool password, bool epg)
        {
            playlistNameInput.gameObject.SetActive(name);
            usernameInput.gameObject.SetActive(url);
            passwordInput.gameObject.SetActive(password);
            urlInput.gameObject.SetActive(epg);
        }

        // A new form starts Tab navigation from the first entry again.
        currentIndex = 0;
        isPlaylistEdit = oldplaylist != null;
        playlistForEdit = oldplaylist;
        loginType = option;

        // The form is cleared before the edit values are filled in; in the other order, the fill
        // would be wiped.
        ClearInputs();

        if (oldplaylist != null)
        {
            FillInputsForEditPlaylist(oldplaylist);
        }

        // Code-login extras are hidden by default and only shown again after a code resolves to
        // the Xstream mode.
        serverSelectDropdown.gameObject.SetActive(false);
        changeCodeButton.gameObject.SetActive(false);
        loginCodeButton.gameObject.SetActive(false);
        submitButton.gameObject.SetActive(true);

        // Unknown option values fall through the switch and leave the title and fields as they
        // were.
        switch (loginType)
        {
            case 1:
                loginTitle.text = SettingManager.GetLocalized("Xtream_Login");
                SetInputActive(true, true, true, true);
                SetPlaceholders(SettingManager.GetLocalized("Username"), SettingManager.GetLocalized("URL")); // Username for url input
                break;

            case 2:
                loginTitle.text = SettingManager.GetLocalized("M3U_Login");
                SetInputActive(true, true, false, true);
                SetPlaceholders(SettingManager.GetLocalized("Playlist_URL"), SettingManager.GetLocalized("EPG_URL"));
                break;

            case 4:
                loginTitle.text = SettingManager.GetLocalized("OneStream_Login");
                SetInputActive(true, true, true, true);
                SetPlaceholders(SettingManager.GetLocalized("Username"), SettingManager.GetLocalized("URL")); // Username for url input
                break;

            case 5:
                // When an existing type-5 playlist is edited, only its name may change, and the
                // title is set to the Login key. ProcessLoginWithCode uses that title to tell the
                // rename case apart from code entry.
                if (!isPlaylistEdit)
                {
                    loginTitle.text = SettingManager.GetLocalized("Login_With_Code");
                    SetInputActive(false, true, false, false);
                    SetPlaceholders(SettingManager.GetLocalized("Login_Code"), string.Empty);
                    // Dropping the previous code result makes Button_LoginCode and Button_Activate
                    // reject calls until a new code has been validated.
                    loginCode = string.Empty;
                    codeDataParse = null;
                }
                else
                {
                    loginTitle.text = SettingManager.GetLocalized("Login");
                    SetInputActive(true, false, false, false);
                }

                break;
        }

        optionPanel.SetActive(false);
        // Slide-in: the panel starts one screen height below its rest position and eases up to
        // (0,0) over 0.4 seconds. On a 1080-pixel-high screen it starts at y = -1080.
        float screenHeight = Screen.height;
        var loginRectTransform = loginPanel.GetComponent<RectTransform>();
        loginRectTransform.anchoredPosition = new Vector2(0, -screenHeight);
        loginPanel.SetActive(true);
        loginRectTransform.DOAnchorPos(Vector2.zero, 0.4f).SetEase(Ease.OutCubic);

        loginField.SetActive(true);
        activateCodePanel.SetActive(false);
        macKeyPanel.SetActive(false);
        loginWithQrCodePanel.SetActive(false);

        // Off TV, a new entry gets focus on its first field, which is the code field for type 5
        // and the name field otherwise. Edit mode leaves focus unset.
        if (!SDKTest.IsAndroidTV() && oldplaylist == null)
        {
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(loginType == 5 ? usernameInput.gameObject : playlistNameInput.gameObject);
        }

        // The route decides which TV directional-focus layout applies; TvFocusManager owns those
        // layouts.
        if (loginType == 1 || loginType == 4)
        {
            TvFocusManager.Instance.SetupXstremNavigation();
        }
        else if (loginType == 2)
        {
            TvFocusManager.Instance.SetupM3UNavigation();
        }
        else if (loginType == 5)
        {
            TvFocusManager.Instance.SetupLoginWithCodeNavigation();
        }
    }

    // Hint text
    private void SetPlaceholders(string urlText, string epgText)
    {
        // The first text goes to usernameInput's placeholder and the second to urlInput's. Each is
        // set only if that placeholder is a TextMeshProUGUI.
        if (usernameInput.placeholder is TextMeshProUGUI usernamePlaceholder)
            usernamePlaceholder.text = urlText;

        if (urlInput.placeholder is TextMeshProUGUI urlPlaceholder)
            urlPlaceholder.text = epgText;
    }

    // Submit Login Button Click
    public void Button_Submit()
    {
        // Sends the submit to the route that the last Button_LoginOptionWithPlaylist call chose.
        // Type 5 after a resolved Xstream code uses Button_LoginCode instead, because the submit
        // button is hidden then.
        switch (loginType)
        {
            case 1:
                ProcessXstream();
                break;

            case 2:
                ProcessM3U();
                break;

            case 4:
                ProcessOnestream();
                break;

            case 5:
                ProcessLoginWithCode();
                break;
        }
    }


    /// <summary>
    /// A field that holds only whitespace counts as empty. With no fields passed, the result is
    /// true.
    /// </summary>
    private bool AllFieldsFilled(params TMP_InputField[] fields)
    {
        foreach (var f in fields)
        {
            if (string.IsNullOrWhiteSpace(f.text))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Number of stored playlists with this name, as counted by LocalDB. The callers compare it
    /// against the limit allowed for new entries and for edits.
    /// </summary>
    private int ExistsPlaylistCount(string name)
    {
        return purpleDB.ExistsPlaylistCountDB(name);
    }

    private void ProcessXstream()
    {
        // Username, password and server URL are all required, along with the name.
        if (!AllFieldsFilled(playlistNameInput, usernameInput, passwordInput, urlInput))
        {
            AllLoginToast(SettingManager.GetLocalized("Fill_All_Detail"));
            return;
        }

        // The save is refused when another stored playlist already has this name. An edit passes
        // a count of one, which lets an edited playlist keep its own name.
        if (ExistsPlaylistCount(playlistNameInput.text) > (isPlaylistEdit ? 1 : 0))
        {
            AllLoginToast(SettingManager.GetLocalized("Playlist_Unique"));
            return;
        }

        // The loader covers the screen until the validation callback turns it off, on either
        // outcome.
        ScreenLoader.IsActive(true);

        // A playlist is saved only when the server accepts the credentials. The saved record takes
        // its values from the inputs as they read when the reply arrives.
        ValidateXstream(success =>
        {
            ScreenLoader.IsActive(false);

            if (!success)
            {
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                Debug.Log("Something went wrong please try again later!");
                return;
            }

            Debug.Log("XstreamValidation_Success");

            // Type "1" marks these credentials in storage; SavePlaylist's change check compares
            // dns, username and password for this type.
            var p = new PlaylistDataClass
            {
                playlist_name = playlistNameInput.text,
                type = "1",
                dns = urlInput.text,
                username = usernameInput.text,
                password = passwordInput.text
            };

            SavePlaylist(p, playlistForEdit);

        });

        // Checks the credentials against the server's player_api.php. It tries a GET with query
        // parameters first and, on a request error, a form POST. The callback gets true only for a
        // parsed reply with auth 1 and status "Active".
        void ValidateXstream(Action<bool> callback)
        {
            // Username and password are URL-escaped for the query string. The server URL is used
            // as typed, with the path appended after a slash.
            string apiUrl = $"{urlInput.text}/player_api.php?username={Uri.EscapeDataString(usernameInput.text)}&password={Uri.EscapeDataString(passwordInput.text)}";
            Debug.Log($"ApiCall: {urlInput.text}/player_api.php");

            SDKTest.SendApiRequest(
                apiUrl,
                SDKTest.RequestType.GET,
                null,
                null,
                null,

                response =>
                {
                    Debug.Log($"json_For_ValidateXstream==> {response}");

                    try
                    {
                        Debug.Log("true");
                        // JsonUtility maps only the fields declared on UserInfoRoot. A reply
                        // without user_info leaves it null, and the null-conditional check then
                        // yields false.
                        var user = JsonUtility.FromJson<UserInfoRoot>(response);
                        // Both conditions must hold. A reply with auth 1 but a status other than
                        // "Active" is still a failure.
                        callback?.Invoke(user != null && user.user_info?.auth == 1 && user.user_info.status == "Active");

                    }
                    catch (Exception e)
                    {
                        Debug.Log("flase: " + e);
                        callback?.Invoke(false);
                    }
                },

                //Fallback Post
                error =>
                {
                    // Only a failed GET request leads to the POST. A GET that returns an invalid
                    // body ends in false without trying POST.
                    Debug.LogError($"XstreamValidation_GetError: {error}");

                    // Send Form
                    WWWForm form = new();
                    form.AddField("username", usernameInput.text);
                    form.AddField("password", passwordInput.text);

                    // The POST sends the credentials as form fields to the same endpoint, without
                    // the query string.
                    string apiUrl = $"{urlInput.text}/player_api.php";
                    Debug.Log($"ApiCall: {apiUrl}");

                    SDKTest.SendApiRequest(
                        apiUrl,
                        SDKTest.RequestType.POST,
                        null,
                        null,
                        form,

                        // Success
                        response =>
                        {
                            Debug.Log($"json_For_ValidateXstream==> {response}");

                            try
                            {
                                Debug.Log("true");
                                var user = JsonUtility.FromJson<UserInfoRoot>(response);
                                callback?.Invoke(user != null && user.user_info?.auth == 1 && user.user_info.status == "Active");

                            }
                            catch (Exception e)
                            {
                                Debug.Log("flase: " + e);
                                callback?.Invoke(false);
                            }
                        },

                        // Error
                        err =>
                        {
                            Debug.LogError($"XstreamValidation_PostError: {err}");
                            callback?.Invoke(false);
                        },
                        true
                    );
                },
                true
            );
        }

    }

    private void ProcessM3U()
    {
        // The M3U route needs a name and a playlist URL; the EPG URL in urlInput may stay empty.
        if (!AllFieldsFilled(playlistNameInput, usernameInput))
        {
            AllLoginToast(SettingManager.GetLocalized("Fill_All_Detail"));
            return;
        }

        // Same duplicate-name limit as in ProcessXstream.
        if (ExistsPlaylistCount(playlistNameInput.text) > (isPlaylistEdit ? 1 : 0))
        {
            AllLoginToast(SettingManager.GetLocalized("Playlist_Unique"));
            return;
        }

        ScreenLoader.IsActive(true);

        // The playlist URL entered in usernameInput is requested as it is, and the downloaded body
        // itself is what gets validated.
        string apiUrl = $"{usernameInput.text}";
        Debug.Log($"ApiCall: {apiUrl}");

        // The body is fetched in a single GET, with no POST fallback.
        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.GET,
            null,
            null,
            null,

            // Success
            response =>
            {
                // The loader is turned off before the check, so it goes away on valid and invalid
                // bodies alike.
                ScreenLoader.IsActive(false);

                // The playlist is saved only if the body has at least one real entry; a reachable
                // URL alone is not enough.
                if (IsValidM3U(response))
                {
                    Debug.Log("M3UValidation_GetSuccess");
                    var p = new PlaylistDataClass
                    {
                        playlist_name = playlistNameInput.text,
                        type = "2",
                        m3u_url = usernameInput.text,
                        epg = urlInput.text
                    };

                    SavePlaylist(p, playlistForEdit);
                }
                else
                {
                    Debug.Log("Something went wrong please try again later!");
                    AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                }
            },

            // Error
            error =>
            {
                ScreenLoader.IsActive(false);
                Debug.LogError($"M3UValidation_GetError: {error}");
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
            },
            true
        );

        // Accepts the text as M3U when some #EXTINF line is followed by a line that does not start
        // with '#'. Example: "#EXTM3U", "#EXTINF:-1,News", "stream/1" passes at index 1. A file
        // whose only #EXTINF is its last line fails.
        static bool IsValidM3U(string res)
        {
            if (string.IsNullOrWhiteSpace(res))
                return false;

            // Splitting on both CR and LF and dropping empty entries handles LF and CRLF line
            // endings alike, with no blank lines in between.
            string[] lines = res.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

            // The loop stops one line early so that lines[i + 1] always exists.
            for (int i = 0; i < lines.Length - 1; i++)
            {
                // Trim lets indented lines still match their '#' prefix.
                if (lines[i].Trim().StartsWith("#EXTINF") && !lines[i + 1].Trim().StartsWith("#"))
                    return true;
            }

            return false;
        }
    }

    private void ProcessOnestream()
    {
        if (!AllFieldsFilled(playlistNameInput, usernameInput, passwordInput, urlInput))
        {
            AllLoginToast(SettingManager.GetLocalized("Fill_All_Detail"));
            return;
        }

        if (ExistsPlaylistCount(playlistNameInput.text) > (isPlaylistEdit ? 1 : 0))
        {
            AllLoginToast(SettingManager.GetLocalized("Playlist_Unique"));
            return;
        }

        ScreenLoader.IsActive(true);

        // This route posts the credentials as form fields to the server's /play/b2c/v1/auth path
        // under the entered URL.
        WWWForm form = new();
        form.AddField("username", usernameInput.text);
        form.AddField("password", passwordInput.text);

        // The entered URL is used as typed, with the path appended after a slash.
        string apiUrl = $"{urlInput.text}/play/b2c/v1/auth";
        Debug.Log($"ApiCall: {apiUrl}");

        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.POST,
            null,
            null,
            form,

            // Success
            response =>
            {
                Debug.Log("OneStreamValidation_PostSuccess" + response);

                ScreenLoader.IsActive(false);

                // The reply is parsed as JSON, and its auth_token is kept on the playlist, so
                // later requests can use the token without logging in again.
                var json = JObject.Parse(response);
                string auth_token = json["auth_token"].ToString();
                string exp = json["exp"].ToString();

                // Type "4" records store both the credentials and the token; SavePlaylist compares
                // the same three credential fields as for type 1.
                var p = new PlaylistDataClass
                {
                    playlist_name = playlistNameInput.text,
                    type = "4",
                    dns = urlInput.text,
                    username = usernameInput.text,
                    password = passwordInput.text,
                    auth_token = auth_token
                };

                SavePlaylist(p, playlistForEdit);
            },

            // Error
            error =>
            {
                Debug.Log($"OneStreamValidation_PostError: {error}");
                ScreenLoader.IsActive(false);
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
            },
            true
        );
    }

    private void ProcessLoginWithCode()
    {
        // The title tells the two type-5 states apart. It reads Login when a playlist is being
        // renamed or after a code has resolved, and Login_With_Code while a code is being entered.
        if (loginTitle.text == SettingManager.GetLocalized("Login"))
        {
            // Outside edit mode, a Login title means the code has already resolved, and submitting
            // is left to Button_LoginCode.
            if (!isPlaylistEdit)
            {
                // Keys can't be edited
                return;
            }
            else if (isPlaylistEdit)
            {
                if (!AllFieldsFilled(playlistNameInput))
                {
                    AllLoginToast(SettingManager.GetLocalized("Please_Enter_Name"));
                    Debug.Log("Please Enter Name");
                    return;
                }

                // A rename copies the connection fields and reseller_code from the stored
                // playlist. Only the name comes from the form, so SavePlaylist finds no connection
                // change to act on.
                var p = new PlaylistDataClass
                {
                    playlist_name = playlistNameInput.text,
                    type = playlistForEdit.type,
                    dns = playlistForEdit.dns,
                    username = playlistForEdit.username,
                    password = playlistForEdit.password,
                    reseller_code = playlistForEdit.reseller_code
                };

                SavePlaylist(p, playlistForEdit);
            }
        }
        else if (loginTitle.text == SettingManager.GetLocalized("Login_With_Code"))
        {
            // Validate Code
            if (!isPlaylistEdit)
            {
                // The code is typed into usernameInput, which the type-5 form shows alone.
                if (!AllFieldsFilled(usernameInput))
                {
                    AllLoginToast(SettingManager.GetLocalized("Please_Enter_Code"));
                    Debug.Log("Please Enter Code");
                    return;
                }

                ScreenLoader.IsActive(true);

                // The code is appended directly to the app endpoint from ScreenManager's endpoint
                // data, without escaping.
                string apiUrl = $"{screenManager.endPointData.endpoint.app_api_endpoint}{usernameInput.text}";
                Debug.Log($"ApiURL{apiUrl}");

                SDKTest.SendApiRequest(
                    apiUrl,
                    SDKTest.RequestType.GET,
                    null,
                    null,
                    null,

                    // Success
                    response =>
                    {
                        ScreenLoader.IsActive(false);

                        // An unknown code is recognised by this text in the reply body, not by an
                        // HTTP error.
                        if (response.Contains("App not found"))
                        {
                            Debug.LogError($"CodeValidation_GetError: {response}");
                            AllLoginToast(SettingManager.GetLocalized("Code_Not_Valid"));
                            return;
                        }

                        // The code is stored only after it has been accepted. Button_LoginCode
                        // later saves it as reseller_code.
                        loginCode = usernameInput.text;
                        Debug.Log($"CodeValidation_GetSuccess: {loginCode}");

                        // The reply goes through SDKTest.DecodeToken four times in a row before it
                        // is parsed as JSON; each pass takes the previous pass's output.
                        string decodedResponse = response;
                        for (int i = 0; i < 4; i++)
                        {
                            decodedResponse = SDKTest.DecodeToken(decodedResponse);
                        }

                        Debug.Log(decodedResponse);

                        // JsonUtility fills CodeDataParse from the decoded text. app_mode then
                        // selects one of the three follow-up panels below, and any other mode
                        // changes no panel.
                        codeDataParse = JsonUtility.FromJson<CodeDataParse>(decodedResponse);

                        // Xstream mode switches the form to username and password for servers that
                        // the code supplies. The submit button is swapped for loginCodeButton, so
                        // the next press goes to Button_LoginCode.
                        if (codeDataParse.app_mode == "Xstream")
                        {
                            // loginField is switched off while it is rebuilt and switched back on
                            // below, after the fields and the navigation layout are set.
                            loginField.SetActive(false);

                            Debug.Log($"CodeValidation_app_mode = {codeDataParse.app_mode}");

                            ClearInputs();

                            loginTitle.text = SettingManager.GetLocalized("Login");
                            // The config values are compared as the strings "true" and "false".
                            // The name field shows only when multi_profile is "true", and the
                            // server dropdown only when server_selection is "true".
                            playlistNameInput.gameObject.SetActive(codeDataParse.app_conf.multi_profile == "true");
                            serverSelectDropdown.gameObject.SetActive(codeDataParse.app_conf.server_selection == "true");
                            usernameInput.gameObject.SetActive(true);
                            passwordInput.gameObject.SetActive(true);
                            urlInput.gameObject.SetActive(false);
                            submitButton.gameObject.SetActive(false);
                            changeCodeButton.gameObject.SetActive(true);
                            loginCodeButton.gameObject.SetActive(true);
                            SetPlaceholders(SettingManager.GetLocalized("Username"), SettingManager.GetLocalized("URL"));

                            // This navigation layout is used even when the server dropdown is
                            // shown.
                            TvFocusManager.Instance.SetupLoginWithCode_WithoutServer_Navigation();

                            loginField.SetActive(true);

                            float screenHeight = Screen.height;
                            var loginRectTransform = loginPanel.GetComponent<RectTransform>();
                            loginRectTransform.anchoredPosition = new Vector2(0, -screenHeight);
                            loginPanel.SetActive(true);
                            loginRectTransform.DOAnchorPos(Vector2.zero, 0.4f).SetEase(Ease.OutCubic);

                            // The dropdown lists app_dns titles in list order, so dropdown index n
                            // stands for app_dns[n] in Button_LoginCode and ValidateSingleXstream.
                            if (codeDataParse.app_conf.server_selection == "true")
                            {
                                serverSelectDropdown.ClearOptions();
                                foreach (DnsData dns in codeDataParse.app_dns)
                                {
                                    serverSelectDropdown.options.Add(new TMP_Dropdown.OptionData(dns.dns_title));
                                }
                                serverSelectDropdown.RefreshShownValue();
                            }

                        }
                        else if (codeDataParse.app_mode == "Activate")
                        {
                            // Activate mode swaps the form for the device-code panel, and
                            // Button_Activate takes over from there.
                            Debug.Log("CodeValidation_app_mode = Activate");
                            loginField.SetActive(false);
                            activateCodePanel.SetActive(true);
                            macKeyPanel.SetActive(false);
                            loginWithQrCodePanel.SetActive(false);
                        }
                        else if (codeDataParse.app_mode == "MacKey")
                        {
                            // MacKey mode opens the device id and key panel and starts its first
                            // check one second later.
                            Debug.Log("CodeValidation_app_mode = MacKey");
                            Button_MacAndKey();
                        }

                        // Tab order restarts, because the visible controls have changed.
                        currentIndex = 0;
                    },

                    // Error
                    error =>
                    {
                        Debug.LogError($"CodeValidation_GetError: {error}");
                        ScreenLoader.IsActive(false);
                        AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                    }, true
                );

            }
        }
    }

    // Called from Home.cs while ReBrand
    public void ProcessWithReBrandCodeAsync(CodeDataParse codeData)
    {
        // Applies a code that was resolved elsewhere, without a network call, and starts with the
        // rebranded logo and the login screen.
        logoImage.sprite = screenManager.reBrandAppLogo;
        screenManager.SetActiveScreen(screenManager.allLoginsScreen);
        // This call resets loginCode and codeDataParse for a new code, so the two assignments
        // below must come after it, or they would be cleared.
        Button_LoginOptionWithPlaylist(5);
        // The rebrand code stands in for a typed code, so Button_LoginCode stores it as
        // reseller_code.
        loginCode = screenManager.reBrandCode;
        codeDataParse = codeData;

        // Builds the same Xstream form as ProcessLoginWithCode, with no slide-in animation.
        // changeCodeButton stays hidden here, so the code cannot be swapped.
        if (codeDataParse.app_mode == "Xstream")
        {
            Debug.Log($"CodeValidation_app_mode = {codeDataParse.app_mode}");

            ClearInputs();

            loginTitle.text = SettingManager.GetLocalized("Login");
            playlistNameInput.gameObject.SetActive(codeDataParse.app_conf.multi_profile == "true");
            serverSelectDropdown.gameObject.SetActive(codeDataParse.app_conf.server_selection == "true");
            usernameInput.gameObject.SetActive(true);
            passwordInput.gameObject.SetActive(true);
            urlInput.gameObject.SetActive(false);
            submitButton.gameObject.SetActive(false);
            // Unlike the typed-code path, a rebranded login hides the change-code button.
            changeCodeButton.gameObject.SetActive(false);
            loginCodeButton.gameObject.SetActive(true);
            SetPlaceholders(SettingManager.GetLocalized("Username"), SettingManager.GetLocalized("URL"));

            if (codeDataParse.app_conf.server_selection == "true")
            {
                serverSelectDropdown.ClearOptions();
                foreach (DnsData dns in codeDataParse.app_dns)
                {
                    serverSelectDropdown.options.Add(new TMP_Dropdown.OptionData(dns.dns_title));
                }

                serverSelectDropdown.RefreshShownValue();
            }
        }
        else if (codeDataParse.app_mode == "Activate")
        {
            Debug.Log("CodeValidation_app_mode = Activate");
            loginField.SetActive(false);
            activateCodePanel.SetActive(true);
            macKeyPanel.SetActive(false);
            loginWithQrCodePanel.SetActive(false);
        }
        else if (codeDataParse.app_mode == "MacKey")
        {
            Debug.Log("CodeValidation_app_mode = MacKey");
            Button_MacAndKey();
        }
    }

    // Button In Home.cs
    public void Button_LoginCode()
    {
        // Without a resolved code there are no servers to try, so the user is sent back to code
        // entry.
        if (codeDataParse == null)
        {
            AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
            Debug.Log("Something went wrong please try again later!");
            Button_ChangeCode();
            return;
        }

        // With server selection on, the user's dropdown choice fixes the server. The duplicate
        // check can then run before any network request, because the server address is already
        // known.
        if (codeDataParse.app_conf.server_selection == "true")
        {
            // The name is required only when multi_profile is "true". When it is "false", only
            // username and password are checked.
            if ((codeDataParse.app_conf.multi_profile == "true" && !AllFieldsFilled(playlistNameInput, usernameInput, passwordInput)) ||
                (codeDataParse.app_conf.multi_profile == "false" && !AllFieldsFilled(usernameInput, passwordInput)))
            {
                AllLoginToast(SettingManager.GetLocalized("Fill_All_Detail"));
                return;
            }

            // Without multi_profile, every playlist made this way gets the same fixed default
            // name.
            string playlistName = codeDataParse.app_conf.multi_profile == "true" ? playlistNameInput.text : "Purple Player";
            // The dropdown index maps directly onto app_dns, as filled when the code resolved.
            string playlistDns = codeDataParse.app_dns[serverSelectDropdown.value].url.ToString();
            string playlistUsername = usernameInput.text;
            string playlistPassowrd = passwordInput.text;

            // A type-5 playlist counts as a duplicate only when name, server, username and
            // password all match one already stored.
            List<PlaylistDataClass> playlistFromDBs = purpleDB.GetAllPlaylistsDB().FindAll(p => p.type == "5");
            bool exists = playlistFromDBs.Any(p => p.playlist_name == playlistName && p.dns == playlistDns && p.username == playlistUsername && p.password == playlistPassowrd);

            if (exists)
            {
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                Debug.Log("Something went wrong please try again later!");
                return;
            }

            // ValidateSingleXstream tries only the selected server. Its reported dns is logged,
            // but the saved server is the one chosen before the request.
            ScreenLoader.IsActive(true);
            ValidateSingleXstream(codeDataParse, (success, dns) =>
                {
                    ScreenLoader.IsActive(false);

                    if (!success)
                    {
                        AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                        Debug.Log("Something went wrong please try again later!");
                        return;
                    }

                    Debug.Log($"Validation Success with serverSelection: {dns}");

                    var p = new PlaylistDataClass
                    {
                        playlist_name = playlistName,
                        type = "5",
                        dns = playlistDns,
                        username = playlistUsername,
                        password = playlistPassowrd,
                        reseller_code = loginCode
                    };

                    SavePlaylist(p, playlistForEdit);

                }, useServerSelection: true);

        }
        else if (codeDataParse.app_conf.server_selection == "false")
        {
            // Without server selection, the server is not known until one accepts the login, so
            // the duplicate check runs inside the callback, on the server that answered.
            if ((codeDataParse.app_conf.multi_profile == "true" && !AllFieldsFilled(playlistNameInput, usernameInput, passwordInput)) ||
                (codeDataParse.app_conf.multi_profile == "false" && !AllFieldsFilled(usernameInput, passwordInput)))
            {
                AllLoginToast(SettingManager.GetLocalized("Fill_All_Detail"));
                return;
            }

            ScreenLoader.IsActive(true);
            // The servers in app_dns are tried in order, and the first one that accepts the login
            // supplies the dns.
            ValidateSingleXstream(codeDataParse, (success, dns) =>
            {
                ScreenLoader.IsActive(false);

                if (!success)
                {
                    AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                    Debug.Log("Something went wrong please try again later!");
                    return;
                }

                // The name and credentials are read when the callback runs, so they reflect the
                // form at that moment.
                string playlistName = codeDataParse.app_conf.multi_profile == "true" ? playlistNameInput.text : "Purple Player";
                string playlistDns = dns;
                string playlistUsername = usernameInput.text;
                string playlistPassowrd = passwordInput.text;

                List<PlaylistDataClass> playlistFromDBs = purpleDB.GetAllPlaylistsDB().FindAll(p => p.type == "5");
                bool exists = playlistFromDBs.Any(p => p.playlist_name == playlistName && p.dns == playlistDns && p.username == playlistUsername && p.password == playlistPassowrd);

                if (exists)
                {
                    AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                    Debug.Log("Something went wrong please try again later!");
                    return;
                }

                Debug.Log($"Validation Success without serverSelection: {dns}");

                var p = new PlaylistDataClass
                {
                    playlist_name = playlistName,
                    type = "5",
                    dns = playlistDns,
                    username = playlistUsername,
                    password = playlistPassowrd,
                    reseller_code = loginCode
                };

                SavePlaylist(p, playlistForEdit);

            }, useServerSelection: false);
        }
    }

    /// <summary>
    /// Checks username and password against one or more servers from app_dns. The callback fires
    /// with true and the URL of the server that accepted, or false when no server accepts. With
    /// useServerSelection, only the dropdown's server is tried; otherwise each server is tried in
    /// list order.
    /// </summary>
    private void ValidateSingleXstream(CodeDataParse codeDataParse, Action<bool, string> callback, bool useServerSelection = true)
    {
        // The credentials are captured once, so later attempts in the chain send the same values
        // even if the fields change meanwhile.
        string username = usernameInput.text;
        string password = passwordInput.text;

        // currentDnsIndex is the next server to try. isValidated stops later replies from
        // reporting after a success.
        int currentDnsIndex = 0;
        bool isValidated = false;

        // Example: dropdown value 1 with three servers starts at index 1, and a failure there
        // reports false at once.
        if (useServerSelection)
        {
            DnsData selectedDns = codeDataParse.app_dns[serverSelectDropdown.value];
            // IndexOf looks the dropdown's entry up again and yields the position to try.
            currentDnsIndex = codeDataParse.app_dns.IndexOf(selectedDns);
            TryDefaultUrl();
        }
        else
        {
            currentDnsIndex = 0;
            TryDefaultUrl();
        }

        // Tries the server at currentDnsIndex and advances the index. Example: three servers
        // without selection, all failing, try indexes 0, 1 and 2, then index 3 reaches Count and
        // the callback receives false with an empty dns.
        void TryNextDns()
        {
            // Once a server has succeeded, no further servers are tried.
            if (isValidated) return;

            // With an empty app_dns, the first call lands here and reports failure without sending
            // any request.
            if (currentDnsIndex >= codeDataParse.app_dns.Count)
            {
                Debug.Log("All DNS failed");
                callback?.Invoke(false, string.Empty);
                return;
            }

            // The post-increment moves the index before the request goes out, so the retry after a
            // failure starts on the next server.
            var dns = codeDataParse.app_dns[currentDnsIndex++];

            // As in ValidateXstream, only username and password are escaped; the server URL comes
            // from the code data as stored.
            string getUrl = $"{dns.url}/player_api.php?username={Uri.EscapeDataString(username)}&password={Uri.EscapeDataString(password)}";
            Debug.Log($"ApiCall: {dns.url}/player_api.php");

            SDKTest.SendApiRequest(
                getUrl,
                SDKTest.RequestType.GET,
                null,
                null,
                null,
                response =>
                {
                    // A reply that arrives after a success is ignored.
                    if (!isValidated)
                        TryParseValidationResponse(response, dns.url);
                },
                error =>
                {
                    Debug.LogError($"GET failed on {dns.url}, trying POST... {error}");

                    // POST is tried only after a failed GET request; a failure on both moves on,
                    // or stops, according to useServerSelection.
                    WWWForm form = new();
                    form.AddField("username", username);
                    form.AddField("password", password);

                    string postUrl = $"{dns.url}/player_api.php";
                    Debug.Log($"ApiCall: {postUrl}");

                    SDKTest.SendApiRequest(
                        postUrl,
                        SDKTest.RequestType.POST,
                        null,
                        null,
                        form,
                        response =>
                        {
                            if (!isValidated)
                                TryParseValidationResponse(response, dns.url);
                        },
                        err =>
                        {
                            Debug.LogError($"POST failed on {dns.url}: {err}");

                            // Only automatic selection moves on to the next server; a user-chosen
                            // server reports its failure straight away.
                            if (!useServerSelection)
                                TryNextDns(); // Only retry if auto-selected
                            else
                                callback?.Invoke(false, dns.url);
                        },
                        true
                    );
                },
                true
            );
        }

        // Parses a player_api reply. Success needs auth 1 and status "Active", and the isValidated
        // flag lets the callback report success once at most. Any other result falls through to
        // the next server or to failure, by the same rule as a request error.
        void TryParseValidationResponse(string json, string dnsurl)
        {
            try
            {
                var user = JsonUtility.FromJson<UserInfoRoot>(json);

                // A reply that parses but lacks user_info fails this test and is handled like a
                // rejection.
                if (user != null && user.user_info?.auth == 1 && user.user_info.status == "Active")
                {
                    if (!isValidated)
                    {
                        isValidated = true;
                        callback?.Invoke(true, dnsurl);
                    }
                }
                else
                {
                    // A rejected login moves on only under automatic selection.
                    if (!useServerSelection)
                        TryNextDns(); // Only retry if auto-selected
                    else
                        callback?.Invoke(false, dnsurl);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Parse Error: " + e);

                // Unparseable JSON is treated like a rejected login.
                if (!useServerSelection)
                    TryNextDns(); // Only retry if auto-selected
                else
                    callback?.Invoke(false, dnsurl);
            }
        }

        // The first attempt goes through the same path as each retry.
        void TryDefaultUrl()
        {
            TryNextDns();
        }
    }

    // Where Dns Change
    public void Button_ChangeCode()
    {
        // Reopens the empty code-entry form, which also drops the previous codeDataParse and
        // loginCode.
        Button_LoginOption(5); // Close Xtrem Ui and go to Login Ui
    }

    // Device Code Login
    public async void Button_Activate()
    {
        // Trim makes a code made only of spaces count as empty.
        if (string.IsNullOrEmpty(deviceCodeInput.text.Trim()))
        {
            AllLoginToast(SettingManager.GetLocalized("Please_Enter_Activation_Code"));
            Debug.Log("Please enter activation code");
            return;
        }

        // Activation needs a code result, so this route works only after a code has resolved to
        // Activate mode.
        if (codeDataParse == null)
        {
            AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
            Debug.Log("Something went wrong please try again later!");
            return;
        }

        ScreenLoader.IsActive(true);
        // The handler waits for the public IP lookup before it builds the request. GetIPAddress
        // always completes, with a fallback value on failure, so the wait cannot fail.
        string publicIp = await GetIPAddress();

        // Sends the device code with this device's SystemInfo identifier, type and public IP.
        // platform is sent as a fixed string.
        WWWForm form = new();
        form.AddField("device_code", deviceCodeInput.text);
        form.AddField("mac_type", "1");
        form.AddField("mac_address", SystemInfo.deviceUniqueIdentifier);
        form.AddField("ip_address", publicIp);
        form.AddField("device_type", SystemInfo.deviceType.ToString());
        form.AddField("platform", "Unity_Windows");
        form.AddField("app_name", Application.productName);

        // If the endpoint is null, an empty URL is sent, and that request fails into the error
        // callback.
        var apiUrl = screenManager.endPointData.endpoint.verifyDevice ?? "";
        Debug.Log($"ApiCall: {apiUrl}");

        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.POST,
            null,
            null,
            form,

            // Success
            response =>
            {
                Debug.Log($"verifyDeviceCode_PostResponse: {response}");
                // The outcome is read from text in the reply body. Only a verified code goes on to
                // fetch playlists, with the loader still showing.
                if (response.Contains("Code Verified successfully"))
                {
                    Debug.Log("Code Verified successfully");
                    GetPlaylistByDevice(deviceCodeInput.text);
                }
                else if (response.Contains("Code not found") || response.Contains("Code is Inactive") || response.Contains("Code is Expired"))
                {
                    // Not-found, inactive and expired codes all show the same literal message,
                    // which is not localised.
                    ScreenLoader.IsActive(false);
                    AllLoginToast("Code not found");
                }
                else
                {
                    ScreenLoader.IsActive(false);
                    AllLoginToast(SettingManager.GetLocalized("Authentication_Failed"));
                }
            },

            // Error
            err =>
            {
                Debug.LogError($"verifyDeviceCode_PostError: {err}");

                ScreenLoader.IsActive(false);
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
            },
            true
        );
    }

    /// <summary>
    /// Fetches the playlists linked to a verified device code and stores those not yet present,
    /// each tagged with the code, then rebuilds the playlist view.
    /// </summary>
    private void GetPlaylistByDevice(string deviceCode)
    {
        // A null playlist endpoint becomes an empty URL.
        var apiUrl = screenManager.endPointData.endpoint.playlist ?? "";
        Debug.Log($"ApiCall: {apiUrl}");

        WWWForm form = new();
        form.AddField("device_code", deviceCode);
        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.POST,
            null,
            null,
            form,

            // Success
            response =>
            {
                Debug.Log($"playlistByDevice_PostResponse: {response}");

                // Success is detected by text in the body, and only then is the body parsed as
                // JSON.
                if (response.Contains("Get Playlist successfully"))
                {
                    Debug.Log("Get Playlist successfully");

                    // Each entry in data wraps one PlaylistDataClass under its playlist field.
                    PlaylistResponse playlistItems = JsonUtility.FromJson<PlaylistResponse>(response);

                    for (int index = 0; index < playlistItems.data.Count; index++)
                    {
                        PlaylistDataClass playlistItem = playlistItems.data[index].playlist;

                        if (playlistItem == null)
                            return;

                        // The duplicate search covers every playlist that has any activation tag,
                        // not only those tagged with this code.
                        List<PlaylistDataClass> existingPlaylists = purpleDB.GetAllPlaylistsDB().FindAll(p => !string.IsNullOrEmpty(p.activateDeviceCode)).ToList();

                        // A playlist counts as already stored when both its id and its user_id
                        // match a stored one.
                        var existing = existingPlaylists.Find(p => p.id == playlistItem.id &&
                                                            p.user_id == playlistItem.user_id);

                        if (existing != null)
                        {
                            Debug.Log($"Playlist \"{existing.id}\" are already Exists.");
                        }
                        else
                        {
                            // Every field the server sent is copied, and activateDeviceCode is set
                            // to the code, which marks the playlist as coming from activation.
                            PlaylistDataClass p = new()
                            {
                                id = playlistItem.id,
                                user_id = playlistItem.user_id,
                                playlist_name = playlistItem.playlist_name,
                                type = playlistItem.type,
                                dns = playlistItem.dns,
                                username = playlistItem.username,
                                password = playlistItem.password,
                                reseller_code = playlistItem.reseller_code,
                                m3u_url = playlistItem.m3u_url,
                                epg = playlistItem.epg,
                                auth_token = playlistItem.auth_token,
                                activateDeviceCode = deviceCode
                            };

                            // Each new playlist is written to LocalDB on its own, one call per
                            // entry.
                            purpleDB.AddPlaylistDB(p, true);
                        }
                    }

                    // The view is rebuilt once, after all entries have been written.
                    playlistManager.CreatePlaylistObj(false);
                }
                else
                {
                    Debug.LogError($"playlistByDevice_PostError: {response}");
                    ScreenLoader.IsActive(false);

                    AllLoginToast(SettingManager.GetLocalized("Authentication_Failed"));
                }
            },

            // Error
            err =>
            {
                Debug.LogError($"playlistByDevice_PostError: {err}");

                ScreenLoader.IsActive(false);
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
            },
            true
        );
    }

    // Skip Activate Ui
    public void Button_Skip()
    {
        // Leaving the panel stops QR polling, which Button_LoginWithQrCode may have started.
        CancelInvoke(nameof(Button_LoginWithQrCodeRetry));
        optionPanel.SetActive(true);
        loginPanel.SetActive(false);
        loginField.SetActive(false);
        activateCodePanel.SetActive(false);
        macKeyPanel.SetActive(false);
        loginWithQrCodePanel.SetActive(false);
    }

    // Button MacAndKey Login
    public void Button_MacAndKey()
    {
        // The note text carries literal backslash-n pairs, because of the escaped backslashes, and
        // shows them only as the label renders them.
        string default_note = "1) Register or Login at https://portal.example/login\\n\\n2) Navigate To Playlist > Add New Playlist and then My Devices > Add New Device.\\n\\n3) Enter Device Id and Device Key and Choose your playlist and 'Submit'.";
        // Rebranded builds show the code's startup message, which needs a resolved codeDataParse.
        macKeyNote.text = screenManager.isReBrand ? codeDataParse.app_conf.startup_msg : default_note;
        // Shows the cached id and key that Button_MacKeyRetry will send.
        macId_Key.text = $"Device ID :     {deviceID}\n\nDevice Key :   {deviceKey}";

        optionPanel.SetActive(false);
        float screenHeight = Screen.height;
        var loginRectTransform = loginPanel.GetComponent<RectTransform>();
        loginRectTransform.anchoredPosition = new Vector2(0, -screenHeight);
        loginPanel.SetActive(true);
        loginRectTransform.DOAnchorPos(Vector2.zero, 0.4f).SetEase(Ease.OutCubic);

        // Shows only the device-key panel inside the login panel.
        loginField.SetActive(false);
        activateCodePanel.SetActive(false);
        macKeyPanel.SetActive(true);
        loginWithQrCodePanel.SetActive(false);

        // The first verification runs one second after the panel opens; later attempts come from
        // the retry button.
        Invoke(nameof(Button_MacKeyRetry), 1f);
    }

    /// <summary>
    /// Sends the device id and key for verification. On success it goes on to fetch the linked
    /// playlists. Each failure path turns the loader off and enables the retry button again.
    /// </summary>
    public async void Button_MacKeyRetry()
    {
        ScreenLoader.IsActive(true);
        // Disabling the retry button while a request is running stops a second request from
        // overlapping it.
        macKeyRetryButton.interactable = false;
        // Waits for the public IP before sending. GetIPAddress always yields a value, so this
        // never throws here.
        string publicIp = await GetIPAddress();

        WWWForm form = new();
        form.AddField("mac_id", deviceID);
        form.AddField("ip_address", publicIp);
        form.AddField("device_type", SystemInfo.deviceType.ToString());
        form.AddField("mac_type", "1");
        form.AddField("platform", "Unity_Windows");
        form.AddField("app_name", Application.productName);
        form.AddField("mac_address", SystemInfo.deviceUniqueIdentifier);
        form.AddField("mac_key", deviceKey);

        var apiUrl = screenManager.endPointData.endpoint.verifyDevice ?? "";
        Debug.Log($"ApiCall: {apiUrl}");

        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.POST,
            null,
            null,
            form,

            // Success
            response =>
            {
                Debug.Log($"MackeyVerify_PostSuccess: {response}");
                // Each branch is chosen by text in the reply body.
                if (response.Contains("Code Verified successfully"))
                {
                    Debug.Log("Code Verified successfully");
                    GetPlaylistByMacKey();
                }
                else if (response.Contains("Device not found"))
                {
                    // An unregistered device gets a fixed, unlocalised message, and the button is
                    // enabled again so the user can retry after registering.
                    Debug.LogError("Device not found");
                    AllLoginToast("Device not found");
                    ScreenLoader.IsActive(false);
                    macKeyRetryButton.interactable = true;
                    if (SDKTest.IsAndroidTV())
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(macKeyRetryButton.gameObject);
                }
                else
                {
                    ScreenLoader.IsActive(false);
                    macKeyRetryButton.interactable = true;
                    if (SDKTest.IsAndroidTV())
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(macKeyRetryButton.gameObject);
                    AllLoginToast(SettingManager.GetLocalized("Authentication_Failed"));
                }
            },

            // Error
            err =>
            {
                Debug.LogError($"MackeyVerify_PostError: {err}");
                ScreenLoader.IsActive(false);
                macKeyRetryButton.interactable = true;
                if (SDKTest.IsAndroidTV())
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(macKeyRetryButton.gameObject);
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
            },
            true
        );
    }

    /// <summary>
    /// Same fetch-and-store flow as GetPlaylistByDevice, keyed by device id and key. Playlists are
    /// tagged with deviceID, and this path also restores the loader and the retry button.
    /// </summary>
    private void GetPlaylistByMacKey()
    {
        var apiUrl = screenManager.endPointData.endpoint.mackey ?? "";
        WWWForm form = new();
        form.AddField("mac_id", deviceID);
        form.AddField("mac_key", deviceKey);

        Debug.Log($"ApiCall: {apiUrl}");

        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.POST,
            null,
            null,
            form,

            // Success
            response =>
            {
                Debug.Log($"MacKeyGetPlaylist_PostResponse: {response}");

                if (response.Contains("Get Playlist successfully"))
                {
                    Debug.Log("Get Playlist successfully");

                    PlaylistResponse playlistItems = JsonUtility.FromJson<PlaylistResponse>(response);

                    for (int index = 0; index < playlistItems.data.Count; index++)
                    {
                        PlaylistDataClass playlistItem = playlistItems.data[index].playlist;

                        if (playlistItem == null)
                            return;

                        // Unlike the device-code path, duplicates are only looked for among
                        // playlists tagged with this device id.
                        List<PlaylistDataClass> existingPlaylists = purpleDB.GetAllPlaylistsDB().FindAll(p => !string.IsNullOrEmpty(p.activateDeviceCode) && p.activateDeviceCode == deviceID).ToList();

                        var existing = existingPlaylists.Find(p => p.id == playlistItem.id &&
                                                            p.user_id == playlistItem.user_id);

                        if (existing != null)
                        {
                            Debug.Log($"Playlist \"{existing.id}\" are already Exists.");
                        }
                        else
                        {
                            PlaylistDataClass p = new()
                            {
                                id = playlistItem.id,
                                user_id = playlistItem.user_id,
                                playlist_name = playlistItem.playlist_name,
                                type = playlistItem.type,
                                dns = playlistItem.dns,
                                username = playlistItem.username,
                                password = playlistItem.password,
                                reseller_code = playlistItem.reseller_code,
                                m3u_url = playlistItem.m3u_url,
                                epg = playlistItem.epg,
                                auth_token = playlistItem.auth_token,
                                activateDeviceCode = deviceID
                            };

                            purpleDB.AddPlaylistDB(p, true);
                        }
                    }

                    // The loader and the button are restored before the view is rebuilt.
                    ScreenLoader.IsActive(false);

                    macKeyRetryButton.interactable = true;
                    if (SDKTest.IsAndroidTV())
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(macKeyRetryButton.gameObject);

                    playlistManager.CreatePlaylistObj(false);
                }
                else
                {
                    ScreenLoader.IsActive(false);

                    macKeyRetryButton.interactable = true;
                    if (SDKTest.IsAndroidTV())
                        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(macKeyRetryButton.gameObject);

                    AllLoginToast(SettingManager.GetLocalized("Authentication_Failed"));
                }
            },

            // Error
            err =>
            {
                Debug.LogError($"MacKeyGetPlaylist_PostError: {err}");
                ScreenLoader.IsActive(false);
                macKeyRetryButton.interactable = true;
                if (SDKTest.IsAndroidTV())
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(macKeyRetryButton.gameObject);
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
            },
            true
        );
    }

    // QrCode Login
    public void Button_LoginWithQrCode()
    {
        // The QR code carries the device id, and the same id is shown as text below it.
        Encode(deviceID);
        qrCodeInText.text = deviceID;

        optionPanel.SetActive(false);
        float screenHeight = Screen.height;
        var loginRectTransform = loginPanel.GetComponent<RectTransform>();
        loginRectTransform.anchoredPosition = new Vector2(0, -screenHeight);
        loginPanel.SetActive(true);
        loginRectTransform.DOAnchorPos(Vector2.zero, 0.4f).SetEase(Ease.OutCubic);

        // Shows only the QR panel inside the login panel.
        loginField.SetActive(false);
        activateCodePanel.SetActive(false);
        macKeyPanel.SetActive(false);
        loginWithQrCodePanel.SetActive(true);

        // Polling for the scanned code starts 10 seconds after opening and repeats every 30
        // seconds. It is cancelled on success, on an authentication failure, on a request error
        // and when the panel is left with Skip or Back.
        InvokeRepeating(nameof(Button_LoginWithQrCodeRetry), 10, 30);
    }

    /// <summary>
    /// One polling step: verifies the device id and, once verified, fetches and stores its
    /// playlists the way GetPlaylistByMacKey does. It runs on the InvokeRepeating timer and needs
    /// no user input.
    /// </summary>
    public async void Button_LoginWithQrCodeRetry()
    {
        string publicIp = await GetIPAddress();

        WWWForm form = new();
        form.AddField("mac_id", deviceID);
        form.AddField("ip_address", publicIp);
        form.AddField("device_type", SystemInfo.deviceType.ToString());
        form.AddField("mac_type", "1");
        form.AddField("platform", "Unity_Windows");
        form.AddField("app_name", Application.productName);
        form.AddField("mac_address", SystemInfo.deviceUniqueIdentifier);
        // The key sent here is a fixed literal, not the cached deviceKey.
        form.AddField("mac_key", "1234");

        var apiUrl = screenManager.endPointData.endpoint.verifyDevice ?? "";
        Debug.Log($"ApiCall: {apiUrl}");

        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.POST,
            null,
            null,
            form,

            // Success
            response =>
            {
                Debug.Log($"MackeyVerify_PostResponse: {response}");
                // A verified device moves straight on to the playlist fetch within this same
                // polling step.
                if (response.Contains("Code Verified successfully"))
                {
                    Debug.Log("Code Verified successfully");

                    // This request is built with the same fixed key literal as the verification.
                    var apiUrl = screenManager.endPointData.endpoint.mackey ?? "";
                    WWWForm form = new();
                    form.AddField("mac_id", deviceID);
                    form.AddField("mac_key", "1234");

                    Debug.Log($"ApiCall: {apiUrl}");

                    SDKTest.SendApiRequest(
                        apiUrl,
                        SDKTest.RequestType.POST,
                        null,
                        null,
                        form,

                        // Success
                        responseMac =>
                        {
                            Debug.Log($"MacKeyGetPlaylist_PostSuccess: {responseMac}");

                            if (responseMac.Contains("Get Playlist successfully"))
                            {
                                Debug.Log("Get Playlist successfully");

                                PlaylistResponse playlistItems = JsonUtility.FromJson<PlaylistResponse>(responseMac);

                                for (int index = 0; index < playlistItems.data.Count; index++)
                                {
                                    PlaylistDataClass playlistItem = playlistItems.data[index].playlist;

                                    if (playlistItem == null)
                                        return;

                                    // Duplicates are looked for only among playlists tagged with
                                    // this device id, as in GetPlaylistByMacKey.
                                    List<PlaylistDataClass> existingPlaylists = purpleDB.GetAllPlaylistsDB().FindAll(p => !string.IsNullOrEmpty(p.activateDeviceCode) && p.activateDeviceCode == deviceID).ToList();

                                    var existing = existingPlaylists.Find(p => p.id == playlistItem.id &&
                                                                        p.user_id == playlistItem.user_id);

                                    if (existing != null)
                                    {
                                        Debug.Log($"Playlist \"{existing.id}\" are already Exists.");
                                    }
                                    else
                                    {
                                        PlaylistDataClass p = new()
                                        {
                                            id = playlistItem.id,
                                            user_id = playlistItem.user_id,
                                            playlist_name = playlistItem.playlist_name,
                                            type = playlistItem.type,
                                            dns = playlistItem.dns,
                                            username = playlistItem.username,
                                            password = playlistItem.password,
                                            reseller_code = playlistItem.reseller_code,
                                            m3u_url = playlistItem.m3u_url,
                                            epg = playlistItem.epg,
                                            auth_token = playlistItem.auth_token,
                                            activateDeviceCode = deviceID
                                        };

                                        purpleDB.AddPlaylistDB(p, true);
                                    }
                                }

                                playlistManager.CreatePlaylistObj(false);

                                // Polling stops after a successful import. Later steps would
                                // otherwise import again, and the duplicate check would skip what
                                // is already stored.
                                CancelInvoke(nameof(Button_LoginWithQrCodeRetry));
                            }
                            else
                            {
                                // A failed playlist fetch stops polling, while a request error in
                                // the fetch below keeps it running.
                                AllLoginToast(SettingManager.GetLocalized("Authentication_Failed"));
                                CancelInvoke(nameof(Button_LoginWithQrCodeRetry));
                            }
                        },

                        // Error
                        err =>
                        {
                            Debug.LogError($"MacKeyGetPlaylist_PostError: {err}");
                            AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                        },
                        true
                    );
                }
                else if (response.Contains("Device not found"))
                {
                    // Device not found is the waiting state: polling continues with no toast until
                    // the device is registered.
                    Debug.LogError("Device not found");
                }
                else
                {
                    // Any other verification reply stops polling.
                    AllLoginToast(SettingManager.GetLocalized("Authentication_Failed"));
                    CancelInvoke(nameof(Button_LoginWithQrCodeRetry));

                }
            },

            // Error
            err =>
            {
                Debug.LogError($"MackeyVerify_PostError: {err}");
                AllLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                // A failed verification request stops polling as well, so the user has to reopen
                // the panel.
                CancelInvoke(nameof(Button_LoginWithQrCodeRetry));
            },
            true
        );
    }

    /// <summary>
    /// Receives the encoder's texture. Width is fixed at 600, and height follows the texture's
    /// aspect ratio. A null texture leaves the current image as it is.
    /// </summary>
    public void qrEncodeFinished(Texture2D tex)
    {
        if (tex != null)
        {

            if (tex != null)
            {
                int width = tex.width;
                int height = tex.height;
                // The float cast keeps the fraction: a 300x150 texture gives 2.0 and a 600x300
                // size, where integer division would lose the remainder for non-multiples.
                float aspectRatio = (float)width / height;

                // A square texture gives an aspect ratio of 1 and a 600x600 image.
                qrCodeImage.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 600 / aspectRatio);

                qrCodeImage.texture = tex;
                codeTex = tex;
            }
        }
    }

    /// <summary>
    /// Starts encoding; the result is delivered to qrEncodeFinished through the event subscribed in
    /// Start.
    /// </summary>
    private void Encode(string macId)
    {
        e_qrController.Encode(macId);
    }

    // Helper To Get External IP
    private Task<string> GetIPAddress()
    {
        // Turns the callback-based request into a Task, so async handlers can await the public IP.
        var tcs = new TaskCompletionSource<string>();
        string url = ScreenManager.Instance.endPointData.api_key.check_ip;
        Debug.Log(url);

        // Every outcome calls SetResult exactly once, so callers that await this Task always
        // resume.
        SDKTest.SendApiRequest(
            url,
            SDKTest.RequestType.GET,
            null,
            null,
            null,

            // Success
            response =>
            {
                Debug.Log("======------>" + response);

                try
                {
                    JObject json = JObject.Parse(response);
                    string ip = json["ip"].ToString();
                    // The reply must be JSON with an "ip" member. Any parse or lookup failure
                    // falls to the catch below.
                    tcs.SetResult(ip);
                }
                catch (Exception)
                {
                    // A reply without an ip counts as a lookup error.
                    tcs.SetResult("127.0.0.1");
                }
            },

            // Error
            error =>
            {
                // A request error yields the same fallback value as a bad reply, so callers cannot
                // tell the two cases apart.
                tcs.SetResult("127.0.0.1");
            },
            false
        );

        return tcs.Task;
    }

    // Where Edit or Add Process
    private void SavePlaylist(PlaylistDataClass pdc, PlaylistDataClass edit)
    {
        // Writes a validated playlist: edit mode updates the playlist in playlistForEdit, and
        // otherwise a new one is added. Cloud-linked playlists go to PlaylistManager.SendToCloud;
        // all others go to LocalDB.
        if (isPlaylistEdit)
        {
            // An edited playlist goes to the cloud only if it has a cloud id and
            // SDKTest.HasPurpleLogin is true. Otherwise only LocalDB changes.
            if (!(string.IsNullOrEmpty(edit.id)) && SDKTest.HasPurpleLogin())
            {
                // Update to the Cloud
                Debug.Log("Cloud and DB Edit");

                // The stored identities and token are carried over, so the cloud update targets
                // the same record.
                pdc.local_id = edit.local_id;
                pdc.id = edit.id;
                pdc.auth_token = edit.auth_token;

                playlistManager.SendToCloud(pdc);
            }
            else
            {
                // Update to the DB
                Debug.Log("DB Edit");

                // Cached data is dropped only when the connection changed: dns, username or
                // password for types 1 and 4, or m3u_url for type 2. Example: renaming a type-1
                // playlist with the same credentials keeps all its cached content.
                if (((loginType == 1 || loginType == 4) && ((edit.dns != pdc.dns || edit.username != pdc.username) || (edit.password != pdc.password))) || (loginType == 2 && (edit.m3u_url != pdc.m3u_url)))
                {
                    // Cached categories, content and flags are keyed by the playlist's local id,
                    // in string form.
                    var playlistId = edit.local_id.ToString();

                    // Categories of all three kinds, live, movie and series, are removed along
                    // with their content, so the next load fetches them again from the new source.
                    purpleDB.DeleteCategoryDB(playlistId, "live");
                    purpleDB.DeleteCategoryDB(playlistId, "movie");
                    purpleDB.DeleteCategoryDB(playlistId, "series");

                    purpleDB.DeleteLiveContentDB(playlistId);
                    purpleDB.DeleteMovieContentDB(playlistId);
                    purpleDB.DeleteSeriesContentDB(playlistId);

                    Debug.Log("Delete Playlist Old Category/Content Data");

                    // A cloud playlist kept after logout has cloud profiles, linked by its cloud id,
                    // whose favourites are keyed by their profile_id.
                    List<ProfileDataClass> profiles = purpleDB.GetAllProfileDB().FindAll(pro => pro.playlist_id == playlistId || (!string.IsNullOrEmpty(edit.id) && pro.playlist_id == edit.id)).ToList();

                    // Both the profile's playlist_id and its profile_id are used as keys for
                    // favourite removal, so each profile's favourites are cleared under either
                    // key.
                    foreach (ProfileDataClass profile in profiles)
                    {
                        purpleDB.DeleteFavoritesByProfileId(profile.playlist_id);
                        purpleDB.DeleteFavoritesByProfileId(profile.profile_id);
                    }

                    // The locked-category setting and the fetched flag are keyed by the same local
                    // id, and clearing them makes the next open fetch again.
                    SettingManager.RemoveLockedCategoriesKey(playlistId);

                    if (DataFetchManager.Instance.IsDataFatched(playlistId))
                    {
                        DataFetchManager.Instance.RemoveDataFatchedPlaylistID(playlistId);
                    }
                }

                // The record is updated in place, under the old local_id.
                purpleDB.UpdatePlaylistDB(edit.local_id, pdc);

                playlistManager.CreatePlaylistObj(false);
            }
        }
        else
        {
            // Save the PlaylistDataClass

            if (!isPlaylistEdit)
            {
                // A new playlist goes to the cloud only while fewer than 5 stored playlists carry
                // a cloud id. From the fifth on, it is stored locally only.
                if (SDKTest.HasPurpleLogin())
                {
                    // Save To Cloud

                    var cloudPlaylists = playlistManager.playlistFromDB.FindAll(p => !string.IsNullOrEmpty(p.id)).ToList();

                    // Example: 4 cloud playlists give the cloud path; 5 fall through to the local
                    // save below.
                    if (cloudPlaylists.Count < 5)
                    {
                        Debug.Log("Add Playlist Cloud and DB");
                        playlistManager.SendToCloud(pdc);
                        return;
                    }
                }

                Debug.Log("Add Playlist DB");

                // The local add runs before the type check, so the lookup by name below finds the
                // new row.
                purpleDB.AddPlaylistDB(pdc, true);

                // A code-login playlist, type "5", opens at once instead of returning to the
                // playlist list.
                if(pdc.type == "5")
                {
                    // ReBrand Playlist

                    Debug.Log("Direct Open Playlist: Call- ProfileManager.Instance.PlaylistButtonClick");
                    // The row is found by playlist_name, so the lookup relies on names being
                    // unique; Button_LoginCode's duplicate check covers only rows where all four
                    // fields match.
                    ProfileManager.Instance.PlaylistButtonClick(purpleDB.GetPlaylistFromKeyDB("playlist_name", pdc.playlist_name));

                }
                else
                {
                    // Every other type returns to the rebuilt playlist list.
                    playlistManager.CreatePlaylistObj(false);
                }
            }
        }
    }

    // Back Button Check
    public enum fromForBack
    {
        /// <summary>
        /// Records where the login screen was opened from; CheckBackCall reads it.
        /// </summary>
        none = 0,
        fromAddPlaylist = 1,
    }

    /// <summary>
    /// backCheck is set outside this class. fromAddPlaylist makes Back from the route chooser
    /// return to the playlist screen instead of offering to exit.
    /// </summary>
    [HideInInspector]
    public fromForBack backCheck = fromForBack.none;

    /// <summary>
    /// Handles Back according to which panel is showing. It does nothing unless the login screen is
    /// active.
    /// </summary>
    public void CheckBackCall()
    {
        // Back on any other screen is left to that screen's own handler.
        if (!screenManager.allLoginsScreen.activeInHierarchy)
        {
            return;
        }

        // Route chooser showing: Back returns to the playlist screen when the login screen was
        // opened from add-playlist, and otherwise offers to quit.
        if (optionPanel.activeInHierarchy && !loginPanel.activeInHierarchy)
        {
            // This check comes before the exit prompt, so a user who came from the playlist screen
            // is never offered the exit prompt here.
            if(backCheck == fromForBack.fromAddPlaylist)
            {
                Debug.Log("Goto PLaylist Screen");
                screenManager.SetActiveScreen(screenManager.playlistScreen);
                return;
            }
            
            
            // The exit confirmation quits the app only when the user confirms; cancel has no
            // handler.
            screenManager.ShowExitPopup(
            SettingManager.GetLocalized("Exit"),
            SettingManager.GetLocalized("Exit_Note"),
            SettingManager.GetLocalized("Exit"),
            SettingManager.GetLocalized("Cancel"),
            () =>
            {
                Debug.Log("Application Quit");
                Application.Quit();
            },
            null
        );

        }
        else if (!optionPanel.activeInHierarchy && loginPanel.activeInHierarchy)
        {
            // Leaving an edit returns to the playlist screen and clears edit mode, so the next
            // form opens as a new entry.
            if (isPlaylistEdit)
            {
                Debug.Log("Goto PLaylist Screen");
                screenManager.SetActiveScreen(screenManager.playlistScreen);
                // Only isPlaylistEdit is cleared; playlistForEdit keeps the old reference until
                // the next Button_LoginOptionWithPlaylist call.
                isPlaylistEdit = false;
            }
            else
            {
                // Rebranded builds have no route chooser to go back to, so Back from a form offers
                // to exit.
                if (screenManager.isReBrand)
                {
                    screenManager.ShowExitPopup(
                    SettingManager.GetLocalized("Exit"),
                    SettingManager.GetLocalized("Exit_Note"),
                    SettingManager.GetLocalized("Exit"),
                    SettingManager.GetLocalized("Cancel"),
                    () => 
                    {
                        Debug.Log("Application Quit");
                        Application.Quit();
                    },
                    null
                    );
                }
                else if (screenManager.loadDataPopup.activeInHierarchy)
                {
                    // An open load-data popup is closed first, and the form stays in place.
                    screenManager.loadDataPopup.SetActive(false);
                    Debug.Log("LoadData Popup Close");
                }
                else if (playlistManager.playlistFromDB.Count > 0)
                {
                    // With saved playlists, Back stops QR polling and returns to the playlist
                    // list.
                    Debug.Log("Goto Playlist Screen");
                    CancelInvoke(nameof(Button_LoginWithQrCodeRetry));
                    playlistManager.CreatePlaylistObj(false);
                }
                else
                {
                    // With no playlists, Back stops polling and shows the route chooser with every
                    // sub-panel hidden.
                    Debug.Log("Goto option Panel");
                    CancelInvoke(nameof(Button_LoginWithQrCodeRetry));
                    screenManager.SetActiveScreen(screenManager.allLoginsScreen);
                    optionPanel.SetActive(true);
                    loginPanel.SetActive(false);
                    loginField.SetActive(false);
                    activateCodePanel.SetActive(false);
                    macKeyPanel.SetActive(false);
                    loginWithQrCodePanel.SetActive(false);
                }
            }
        }
    }
}
