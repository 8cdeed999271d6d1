using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using LibVLCSharp;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using System.Xml;
using System.Threading.Tasks;
using Nfynt;

public class ScreenManager : MonoBehaviour
{
    #region Constants
    private const string DefaultTheme1Hex = "#342152";
    private const string DefaultTheme2Hex = "#452E68";
    private const string DefaultTheme3Hex = "#DB4827";
    private const string HoneygainApiKey = "YOUR_HONEYGAIN_API_KEY";
    #endregion

    #region Inspector Fields

    [Header("Color Material")]
    public Material theme0Mat;
    public Material theme1Mat;
    public Material theme2Mat;
    public Material theme3Mat;
    public Color theme1Color;
    public Color theme2Color;
    public Color theme3Color;

    [Header("Re-Brand")]
    public bool isReBrand;

    [Header("Splash")]
    [SerializeField] private VideoPlayer splashVideo;
    [SerializeField] private NVideoPlayer webSplashVideo;
    [SerializeField] private Image splashImage;
    public Image splashLogo;
    [SerializeField] private GameObject splashLoader;


    [Header("First Things")]
    [SerializeField] private Image fisrtThigsScreenLogo;
    [SerializeField] private TMP_Text firstThingsHeaderText;
    [SerializeField] private GameObject deviceTypePanel;
    [SerializeField] private TMP_Text deviceTypeNoteText;
    [SerializeField] private GameObject[] deviceTypeOnImage;
    [SerializeField] private GameObject selectLanguagePanel;
    [SerializeField] private GameObject[] languageOnImage;
    [SerializeField] private GameObject allSetPanel;

    [Header("Purple Consent")]
    [SerializeField] private GameObject purplePolicyPanel;
    [SerializeField] private TMP_Text purpleConsentText;
    [SerializeField] private GameObject checkImage;
    [SerializeField] private Button iAgreeButton;
    [SerializeField] private Button exitButton;

    [Header("Honeygain Consent")]
    [SerializeField] private GameObject honeyGainPanel;
    [SerializeField] private TMP_Text hgConsentText;
    public bool honeygainSpecialCaseForAndroid;

    [Header("All Screens")]
    [SerializeField] private Image mainBG;
    public GameObject splashScreen;
    public GameObject firstThingsScreen;
    public GameObject privacyConsentScreen;
    public GameObject purpleLogInScreen;
    public GameObject allLoginsScreen;
    public GameObject playlistScreen;
    public GameObject profileScreen;
    public GameObject dataFetchScreen;
    public GameObject deshBoardScreen;
    public GameObject detailScreen;
    public GameObject announcementScreen;
    public GameObject settingScreen;

    [Header("LoadDataPopup")]
    public GameObject loadDataPopup;
    [SerializeField] private Button loadDatapopupYesButton;
    [SerializeField] private Button loadDatapopupNoButton;

    [Header("ExitPopup")]
    [SerializeField] private GameObject exitPopup;
    [SerializeField] private TMP_Text popupHeaderText;
    [SerializeField] private TMP_Text popupNoteText;
    [SerializeField] private Button popupYesButton;
    [SerializeField] private Button popupNoButton;

    #endregion

    #region Platform App IDs
    private readonly string IOS_APP_ID = "";
    private readonly string MAC_APP_ID = "";
    #endregion

    private string endPointURL = GetPlatformEndpointURL();
    public string reBrandCode = "";
    public bool honeygainSpecialCaseForWindows = true;
    private static LibVLC libVLC;
    public static ScreenManager Instance { get; private set; }

    #region Unity Lifecycle
    private void Awake()
    {
        Instance = this;
        Application.targetFrameRate = 60;
    }

    #endregion

    #region Endpoint Logic
    public EndPointDataParse endPointData { get; private set; }

    private static string GetPlatformEndpointURL()
    {
        return System.Environment.GetEnvironmentVariable("ENDPOINT_URL") ?? "https://cdn.iptv-service.example/purple_easy_unity/windows/gp/v1.json";
    }

    #endregion

    #region Rebrand Logic

    public CodeDataParse reBrandCodeData { get; private set; }
    public Sprite reBrandAppLogo { get; private set; }
    public Sprite reBrandSplash { get; private set; }
    public Sprite reBrandBG { get; private set; }
    #endregion

    #region App Start logic
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (isReBrand)
        {
            mainBG.enabled = false;
            InitializeApp();
        }
        else
        {
            StartCoroutine(Initialize_EasyIPTVPlayer());
        }
    }

    private IEnumerator Initialize_EasyIPTVPlayer()
    {
        Debug.Log("Initialize_EasyIPTVPlayer");
        ApplyThemeColors(DefaultTheme1Hex, DefaultTheme2Hex, DefaultTheme3Hex);

        TextClickHandler.Register("PurpleTerms", () => {Application.OpenURL(endPointData.agreement.terms_condtion); });
        TextClickHandler.Register("PurplePrivacy", () => { Application.OpenURL(endPointData.agreement.privacy_policy); });

        TextClickHandler.Register("HoneyGainLicense", () => { Application.OpenURL("https://www.honeygain.com/sdk-tos/"); });
        TextClickHandler.Register("HoneyGainPrivacy", () => { Application.OpenURL("https://www.honeygain.com/carebuzz/privacy_policy/"); });

        mainBG.enabled = false;
        splashVideo.gameObject.SetActive(true);
        yield return new WaitForSeconds(3);
        splashVideo.gameObject.SetActive(false);
        mainBG.enabled = true;
        FirstThingInitialize();
    }

    private void FirstThingInitialize()
    {
        if (isReBrand)
        {
            if (PlayerPrefs.GetInt("FirstThing") == 0)
            {
                firstThingsHeaderText.text = "Select Language";
                for (int i = 0; i < languageOnImage.Length; i++)
                {
                    languageOnImage[i].SetActive(i == SettingManager.LanguageId);
                    languageOnImage[i].transform.parent.GetComponent<Image>().enabled = !(i == SettingManager.LanguageId);
                }
                SetActiveScreen(firstThingsScreen);
                deviceTypePanel.SetActive(false);
                selectLanguagePanel.SetActive(true);
                allSetPanel.SetActive(false);
            }
            else if (PlayerPrefs.GetInt("FirstThing") == 1)
            {
                firstThingsHeaderText.text = "All Set!";
                SetActiveScreen(firstThingsScreen);
                deviceTypePanel.SetActive(false);
                selectLanguagePanel.SetActive(false);
                PlayerPrefs.SetInt("FirstThing", 2);
                allSetPanel.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("FirstThing") == 2)
            {
                HandleReBrandLogic();
            }
            return;
        }


        if (PlayerPrefs.GetInt("FirstThing") == 0)
        {
            PlayerPrefs.SetInt("FirstThing", 1);
            FirstThingInitialize();
        }
        else if (PlayerPrefs.GetInt("FirstThing") == 1)
        {
            firstThingsHeaderText.text = "Select Language";
            for (int i = 0; i < languageOnImage.Length; i++)
            {
                languageOnImage[i].SetActive(i == SettingManager.LanguageId);
                languageOnImage[i].transform.parent.GetComponent<Image>().enabled = !(i == SettingManager.LanguageId);
            }
            SetActiveScreen(firstThingsScreen);
            deviceTypePanel.SetActive(false);
            selectLanguagePanel.SetActive(true);
            allSetPanel.SetActive(false);
        }
        else if (PlayerPrefs.GetInt("FirstThing") == 2)
        {
            firstThingsHeaderText.text = "All Set!";
            SetActiveScreen(firstThingsScreen);
            deviceTypePanel.SetActive(false);
            selectLanguagePanel.SetActive(false);
            PlayerPrefs.SetInt("FirstThing", 3);
            allSetPanel.SetActive(true);
        }
        else if (PlayerPrefs.GetInt("FirstThing") == 3)
        {
            InitializeApp();
        }
    }

    private void InitializeApp()
    {
        Debug.Log($"Initialize \"{Application.productName}\" Application On \"{Application.platform}\" Platform");
        ScreenLoader.IsActive(true);
        SettingManager.Instance.LoadLanguage();
        if (string.IsNullOrEmpty(endPointURL))
        {
            ScreenLoader.IsActive(false);
            ToastMessage.ShowToast("Server Data Empty, Please Try after sometime.", 5);
            Debug.Log("Server Data Empty, Please Try after sometime.");
            return;
        }

        string apiURL = endPointURL;
        if (isReBrand)
        {
            apiURL = apiURL.Replace("/gp/", "/rb/");
        }

        Debug.Log("ApiCall: " + apiURL);

        SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.GET, null, null, null,

        (response) => {
            ScreenLoader.IsActive(false);
            Debug.Log("EndPoint_GetSuccess");
            endPointData = JsonUtility.FromJson<EndPointDataParse>(response);
            EndPointDataGetSuccess();
        },

        (error) => {
            ScreenLoader.IsActive(false);
            Debug.LogError("EndPoint_GetError: " + error);
            ToastMessage.ShowToast(SettingManager.GetLocalized("Something_Wrong"), 3);
        });
    }

    private void EndPointDataGetSuccess()
    {
        if (isReBrand)
        {
            StartCoroutine(FetchReBrandData(endPointData.endpoint.app_api_endpoint));
        }
        else
        {
            HandleVersionCheck();
        }
    }

    private void HandleVersionCheck()
    {
        if (endPointData.version.version_check == "true")
        {
            Debug.Log("version_check: true");
            string version = AppVersionHelper.GetVersionName().Trim();
            bool sameVersion = version == endPointData.version.version_name;
            Debug.Log($"sameVersion: {sameVersion} || AppVersion: {version} || ServerVersion: {endPointData.version.version_name}");

            if (!sameVersion)
            {
                Debug.Log("Version Missmatch");
                bool forceUpdate = endPointData.version.version_force_update == "true";
                ShowExitPopup(SettingManager.GetLocalized("Update"), endPointData.version.version_update_msg, SettingManager.GetLocalized("Update"), forceUpdate ? SettingManager.GetLocalized("Exit") : SettingManager.GetLocalized("Skip"),
                    () => AppUpdateCall(endPointData.version),
                    forceUpdate ? Application.Quit : ShowPrivacyUI);
                return;
            }
        }

        ShowPrivacyUI();
    }

    private void AppUpdateCall(VersionInfo info)
    {
        string url = info.version_download_url;

        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
        else
        {
            Debug.LogError("Update URL is missing or APP_ID not set for the current platform.");
        }
    }

    private void ShowPrivacyUI()
    {
        if (PlayerPrefs.GetInt("FirstTimeAppOpen") == 0)
        {
            SetActiveScreen(privacyConsentScreen);
            purpleConsentText.text = "I agree to the <link=\"PurpleTerms\"><color=#DB4827><u>Terms of Service</u></color></link> and <link=\"PurplePrivacy\"><color=#DB4827><u>Privacy Policy</u></color></link>";
            purplePolicyPanel.SetActive(true);
            honeyGainPanel.SetActive(false);
        }
        else
        {
            if (!honeygainSpecialCaseForAndroid)
            {
                if (SettingManager.HoneyGainConsent == 1 || honeygainSpecialCaseForWindows)
                    StartHGService();
            }
            CreateLibVLC();
            PlaylistManager.Instance.CreatePlaylistObj(true);
            ProfileManager.Instance.GetProfileImageFromApi();
        }
    }

    private IEnumerator FetchReBrandData(string appApiEndpoint)
    {
        ScreenLoader.IsActive(true);
        string apiURL = appApiEndpoint + reBrandCode;
        Debug.Log("ReBrand ApiURL: " + apiURL);
        bool apiCompleted = false;


        SDKTest.SendApiRequest(apiURL, SDKTest.RequestType.GET, null, null, null,
        (response) => {
            if (response.Contains("App not found"))
            {
                Debug.LogError("CodeValidation_GetError: " + response);
                ToastMessage.ShowToast(SettingManager.GetLocalized("Something_Wrong"), 3);
                ScreenLoader.IsActive(false);
            }
            else
            {
                Debug.Log("CodeValidation_GetSuccess: " + reBrandCode);
                string decodeText = response;
                for (int i = 0; i < 4; i++)
                {
                    decodeText = SDKTest.DecodeToken(decodeText);
                }
                Debug.Log("Decode Response: " + decodeText);
                reBrandCodeData = JsonUtility.FromJson<CodeDataParse>(decodeText);
                StartCoroutine(Initialize_Rebrand());
            }
            apiCompleted = true;
        },
        (error) => {
            ScreenLoader.IsActive(false);
            Debug.LogError("CodeValidation_GetError: " + error);
            ToastMessage.ShowToast(SettingManager.GetLocalized("Something_Wrong"), 3);
            apiCompleted = true;
        },
        RawResponse: true);

        yield return new WaitUntil(() => apiCompleted);
    }

    private IEnumerator Initialize_Rebrand()
    {
        Themes themes = reBrandCodeData.themes;
        if (!string.IsNullOrEmpty(themes.theme_color_1) && !string.IsNullOrEmpty(themes.theme_color_2) && !string.IsNullOrEmpty(themes.theme_color_3))
        {
            ApplyThemeColors(themes.theme_color_1, themes.theme_color_2, themes.theme_color_3);
        }
        else
        {
            ApplyThemeColors(DefaultTheme1Hex, DefaultTheme2Hex, DefaultTheme3Hex);
        }

        yield return StartCoroutine(ImageCacheManager.LoadImage(reBrandCodeData.app_image.app_logo, (sprite) =>
        {
            if (sprite != null)
            {
                reBrandAppLogo = sprite;
            }
        }));

        yield return StartCoroutine(ImageCacheManager.LoadImage(reBrandCodeData.app_image.splash_image, (sprite) =>
        {
            if (sprite != null)
            {
                reBrandSplash = sprite;
            }
        }));

        yield return StartCoroutine(ImageCacheManager.LoadImage(reBrandCodeData.app_image.back_image, (sprite) =>
        {
            if (sprite != null)
            {
                reBrandBG = sprite;
            }
        }));

        splashLogo.sprite = reBrandAppLogo;
        fisrtThigsScreenLogo.sprite = reBrandAppLogo;
        splashImage.sprite = reBrandSplash;
        mainBG.sprite = reBrandBG;
        mainBG.enabled = true;

        ScreenLoader.IsActive(false);

        SetActiveScreen(splashScreen);
        yield return new WaitForSeconds(1.2f);
        splashLoader.SetActive(true);
        yield return new WaitForSeconds(2);
        FirstThingInitialize();
    }

    private void HandleReBrandLogic()
    {
        Debug.Log("version_check: " + reBrandCodeData.version.version_check);

        if (reBrandCodeData.version.version_check == "true")
        {
            string version = AppVersionHelper.GetVersionName().Trim();
            bool sameVersion = version == reBrandCodeData.version.version_name;
            Debug.Log($"sameVersion: {sameVersion} || AppVersion: {version} || ServerVersion: {reBrandCodeData.version.version_name}");

            if (!sameVersion)
            {
                Debug.Log("Version Missmatch");
                bool forceUpdate = reBrandCodeData.version.version_force_update == "true";
                ShowExitPopup(SettingManager.GetLocalized("Update"), reBrandCodeData.version.version_update_msg, SettingManager.GetLocalized("Update"), forceUpdate ? SettingManager.GetLocalized("Exit") : SettingManager.GetLocalized("Skip"),
                    onYes: () => AppUpdateCall(reBrandCodeData.version),
                    onNo: () =>
                    {
                        if (forceUpdate)
                        {
                            Application.Quit();
                        }
                        else
                        {
                            PlaylistManager.Instance.CreatePlaylistObj(true);
                            ProfileManager.Instance.GetProfileImageFromApi();
                        }
                    });
                return;
            }
        }

        PlaylistManager.Instance.CreatePlaylistObj(true);
        ProfileManager.Instance.GetProfileImageFromApi();
    }
    #endregion

    #region Button Actions
    public void PurplePolicy_CheckButton()
    {
        bool checkState = !checkImage.activeInHierarchy;
        checkImage.SetActive(checkState);
        iAgreeButton.interactable = checkState;
    }

    public void PurplePolicy_IAgree()
    {
        SettingManager.UserConsent = 1;
        PlayerPrefs.SetInt("FirstTimeAppOpen", 1);
        purplePolicyPanel.SetActive(false);
        StartHGService();
        SettingManager.HoneyGainConsent = 1;
        privacyConsentScreen.SetActive(false);
        PlaylistManager.Instance.CreatePlaylistObj(true);
        ProfileManager.Instance.GetProfileImageFromApi();
    }

    public void PurplePolicy_Exit()
    {
        Application.Quit();
    }

    public void HoneyGain_Accept()
    {
        StartHGService();
        SettingManager.HoneyGainConsent = 1;
        PlaylistManager.Instance.CreatePlaylistObj(true);
    }

    public void HoneyGain_Cancel()
    {
        PlaylistManager.Instance.CreatePlaylistObj(true);
    }
    #endregion

    #region SDK Start/Stop
    public void StartHGService()
    {
        try
        {
            Hgsdk.Service.Start(HoneygainApiKey);
            Debug.Log("Service started");
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public void StopHGService()
    {
        try
        {
            Hgsdk.Service.Stop();
            Debug.Log("Service stopped");
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }


    public static int BrightSDKConsent
    {
        get { return PlayerPrefs.GetInt("BrightSDKConsent", 0); }
        set { PlayerPrefs.SetInt("BrightSDKConsent", value); }
    }
    #endregion

    #region First Thing Buttons
    private void ApplyThemeColors(string hex1, string hex2, string hex3)
    {
        theme1Color = ColorFromHex(hex1);
        theme2Color = ColorFromHex(hex2);
        theme3Color = ColorFromHex(hex3);

        theme1Mat.color = theme1Color;
        theme2Mat.color = theme2Color;
        theme3Mat.color = theme3Color;
    }

    public void Button_DeviceType(int id)
    {
        for (int i = 0; i < deviceTypeOnImage.Length; i++)
        {
            deviceTypeOnImage[i].SetActive(i == id);
            deviceTypeOnImage[i].transform.parent.GetComponent<Image>().enabled = i != id;
        }
        string deviceType = id == 0 ? "TV" : "Mobile";
        deviceTypeNoteText.text = "We detect your device type is " + deviceType + ".\nPlease choose correct one for better performance.";
    }

    public void Button_SelectLanguage(int id)
    {
        SettingManager.LanguageId = id;
        for (int i = 0; i < languageOnImage.Length; i++)
        {
            languageOnImage[i].SetActive(i == SettingManager.LanguageId);
            languageOnImage[i].transform.parent.GetComponent<Image>().enabled = !(i == SettingManager.LanguageId);
        }
    }

    public void Button_NextOnFirstThing()
    {
        if (isReBrand)
        {
            if (PlayerPrefs.GetInt("FirstThing") == 0)
            {
                PlayerPrefs.SetInt("FirstThing", 1);
                FirstThingInitialize();
            }
            else if (PlayerPrefs.GetInt("FirstThing") == 1)
            {
                PlayerPrefs.SetInt("FirstThing", 2);
                FirstThingInitialize();
            }
            else if (PlayerPrefs.GetInt("FirstThing") == 2)
            {
                HandleReBrandLogic();
            }
            return;
        }
        


        if (PlayerPrefs.GetInt("FirstThing") == 0)
        {
            PlayerPrefs.SetInt("FirstThing", 1);
            FirstThingInitialize();
        }
        else if (PlayerPrefs.GetInt("FirstThing") == 1)
        {
            PlayerPrefs.SetInt("FirstThing", 2);
            FirstThingInitialize();
        }
        else if (PlayerPrefs.GetInt("FirstThing") == 2)
        {
            PlayerPrefs.SetInt("FirstThing", 3);
            FirstThingInitialize();
        }
        else if (PlayerPrefs.GetInt("FirstThing") == 3)
        {
            firstThingsScreen.SetActive(false);
            deviceTypePanel.SetActive(false);
            selectLanguagePanel.SetActive(false);
            allSetPanel.SetActive(false);
            Debug.Log("--------------------->>>>>>>>>>>>>>>>>>>");
            InitializeApp();
        }
    }

    private static Color ColorFromHex(string hex)
    {
        if (ColorUtility.TryParseHtmlString(hex, out Color color))
        {
            return color;
        }
        else
        {
            Debug.LogWarning("Invalid hex color: " + hex);
            return Color.white;
        }
    }
    #endregion

    #region Common

    public void SetActiveScreen(GameObject screen)
    {
        splashScreen.SetActive(false);
        firstThingsScreen.SetActive(false);
        privacyConsentScreen.SetActive(false);
        purpleLogInScreen.SetActive(false);
        allLoginsScreen.SetActive(false);
        playlistScreen.SetActive(false);
        profileScreen.SetActive(false);
        dataFetchScreen.SetActive(false);
        deshBoardScreen.SetActive(false);
        detailScreen.SetActive(false);
        announcementScreen.SetActive(false);
        settingScreen.SetActive(false);

        if (screen == allLoginsScreen)
            AllLoginManager.Instance.StartingFace();
        if (screen == purpleLogInScreen)
            PurpleLoginManager.Instance.Button_Login_Register(0);

        float width = Screen.width;
        RectTransform rect = screen.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(width, 0);
        screen.SetActive(true);
        rect.DOAnchorPos(new Vector2(0, 0), 0.4f).SetEase(Ease.OutCubic);
        SettingManager.Instance.TMP_Text_ForceMeshUpdate();
    }

    public void EyeButton(TMP_InputField input)
    {
        Image img1 = input.transform.GetChild(1).GetComponent<Image>();
        Image img2 = input.transform.GetChild(1).GetChild(0).GetComponent<Image>();
        img1.enabled = !img1.enabled;
        img2.enabled = !img2.enabled;
        input.contentType = img1.enabled ? TMP_InputField.ContentType.Password : TMP_InputField.ContentType.Standard;
        input.ForceLabelUpdate();
    }

    public void SetContent_ForceRebuild(RectTransform rect)
    {
        StartCoroutine(ForceRebuild(rect));
    }

    private IEnumerator ForceRebuild(RectTransform rect)
    {
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
    }

    public void ShowExitPopup(string header, string message, string yesBtnText, string noBtnText, System.Action onYes, System.Action onNo = null)
    {
        if (loadDataPopup.activeSelf)
        {
            return;
        }
        if (exitPopup.activeSelf)
        {
            exitPopup.SetActive(false);
            return;
        }

        popupHeaderText.text = header;
        popupNoteText.text = message;
        popupYesButton.transform.GetComponentInChildren<TMP_Text>().text = yesBtnText;
        popupNoButton.transform.GetComponentInChildren<TMP_Text>().text = noBtnText;
        exitPopup.SetActive(true);
        exitPopup.transform.GetChild(0).transform.localScale = Vector3.zero;
        exitPopup.transform.GetChild(0).transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        SetupPopupButtons(popupYesButton, popupNoButton, onYes, onNo, exitPopup);
    }

    public void ShowLoadDataPopup(System.Action onYes, System.Action onNo = null)
    {
        loadDataPopup.SetActive(true);
        SetupPopupButtons(loadDatapopupYesButton, loadDatapopupNoButton, onYes, onNo, loadDataPopup);
    }

    private void SetupPopupButtons(Button yesButton, Button noButton, System.Action onYes, System.Action onNo, GameObject popupObject)
    {
        yesButton.onClick.RemoveAllListeners();
        noButton.onClick.RemoveAllListeners();

        yesButton.onClick.AddListener(() =>
        {
            onYes?.Invoke();
            popupObject.SetActive(false);
        });

        noButton.onClick.AddListener(() =>
        {
            onNo?.Invoke();
            popupObject.SetActive(false);
        });
    }
    #endregion

    #region Create Method
    private void CreateLibVLC()
    {
        if (libVLC != null)
        {
            libVLC.Dispose();
            libVLC = null;
        }
        
        Core.Initialize(UnityEngine.Device.Application.dataPath);

        libVLC = new LibVLC(true);

        libVLC.SetDialogHandlers(
            error: (title, text) => Task.CompletedTask,
            login: (dialog, title, text, username, store, token) =>
            {
                return Task.CompletedTask;
            },
            question: (dialog, title, text, type, cancelText, actionText, secondActionText, token) =>
            {
                dialog.Dismiss();
                return Task.CompletedTask;
            },
            displayProgress: (dialog, title, text, indeterminate, position, cancelText, token) =>
            {
                return Task.CompletedTask;
            },
            updateProgress: (dialog, position, text) =>
            {
                return Task.CompletedTask;
            }
        );

        Debug.Log("🗼 Initialize VLC");
    }

    #endregion

    public static void ParseXmlData(string xmlString)
    {
        if (string.IsNullOrEmpty(xmlString))
        {
            Debug.LogError("XML Data is null or empty");
            return;
        }
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        try
        {
            xmlDoc.LoadXml(xmlString);
            XmlElement root = xmlDoc.DocumentElement;
            Debug.Log("Parsing XML Root: " + root.Name);
            XmlNodeList itemNodes = xmlDoc.GetElementsByTagName("Item");
            foreach (XmlNode item in itemNodes)
            {
                string name = item.SelectSingleNode("Name")?.InnerText ?? "Empty";
                string id = item.Attributes["id"]?.Value ?? "No ID";
                Debug.Log($"Found Item - ID: {id}, Name: {name}");
            }
        }
        catch (XmlException ex)
        {
            Debug.LogError($"XML Parsing Failed: {ex.Message}");
        }
    }
}
