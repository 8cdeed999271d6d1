/*
 * Drives the account screen: one form switches between login and register modes, checks input
 * locally, then posts to the account service. After a successful account login it signs into a
 * separate media service to get an access token. Login calls MediaLogin; a "Bad username or
 * password" media error calls RegisterMediaUser, which calls MediaLogin again once registration
 * succeeds. Only the media step saves the combined login data and builds the playlist object. The
 * isRegister flag set by Button_Login_Register decides which fields show, how Tab moves focus and
 * whether submit registers or logs in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using DG.Tweening;
using System.Text.RegularExpressions;
using EnhancedUI;
using Newtonsoft.Json.Linq;
using System.Collections;

public class PurpleLoginManager : MonoBehaviour
{
    /// <summary>
    /// Holds the account login reply. Start loads it from saved data when some exists, and each
    /// successful login replaces it. MediaLogin adds the access token to it before it is saved.
    /// </summary>
    PurpleLoginDataClass purpleLogin;
    /// <summary>
    /// Set to this component in Awake, so other scripts can reach it from their own Start onward.
    /// </summary>
    public static PurpleLoginManager Instance { get; private set; }
    ScreenManager screenManager;
    PlaylistManager playlistManager;

    bool isRegister = false;
    [Header("Login/Register")]
    [SerializeField] Image loginOrange, registerOrange;
    [SerializeField] TMP_InputField firstName, lastName, email, password, confirmPassword;
    [SerializeField] GameObject forgetPassword, submitButton;

    [Header("Rejister Complete Popup")]
    [SerializeField] GameObject registerCompletePopup;
    [SerializeField] TMP_Text registerMail;

    [Header("Forget Password Popup")]
    [SerializeField] GameObject forgetPasswordPopup;
    [SerializeField] TMP_InputField emailForForget;

    /// <summary>
    /// True when the screen was opened from settings. It makes the back key return to settings
    /// instead of offering to quit, and it is cleared after that one use.
    /// </summary>
    bool FromSetting = false;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Managers are fetched in Start, after every Awake has run, and the form always opens on
        // the login tab.
        screenManager = ScreenManager.Instance;
        playlistManager=PlaylistManager.Instance;
        Button_Login_Register(0);

        // Restores an earlier saved login so purpleLogin is filled before any new login happens.
        if (SDKTest.HasPurpleLogin())
        {
            purpleLogin = SDKTest.GetPurplelogin();
        }
    }


    void Update()
    {
        // Runs every frame. Escape counts as the back key only on Android TV.
        HandleTabNavigation();
        if(SDKTest.IsAndroidTV())
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CheckBackCall();
            }
        }
    }

    void SetFocus(GameObject go) { UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(go); }
    void SetFocus(TMP_InputField input) { SetFocus(input.gameObject); }

    void PurpleLoginToast(string message) { ToastMessage.ShowToast(message, 2f); }

    bool IsValidEmail(string email)
    {
        email = email.Trim();
        string pattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
        return Regex.IsMatch(email, pattern);
    }
    #region OnClicks
    public void Button_Login_Register(int tab)
    {
        // Only tab 1 selects register; any other value, including 0, selects login.
        isRegister = tab == 1;

        loginOrange.enabled = !isRegister;
        registerOrange.enabled = isRegister;

        firstName.transform.parent.gameObject.SetActive(isRegister);
        confirmPassword.gameObject.SetActive(isRegister);
        forgetPassword.SetActive(!isRegister);

        //Seting default image toggle
        password.transform.GetChild(1).GetComponent<Image>().enabled = true;
        // Under child 1 of each password field, the field's own image is turned on and its child's
        // image off, matching the masked content type set next. Every tab switch therefore
        // re-masks both password fields.
        password.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
        password.contentType = TMP_InputField.ContentType.Password;

        confirmPassword.transform.GetChild(1).GetComponent<Image>().enabled = true;
        confirmPassword.transform.GetChild(1).GetChild(0).GetComponent<Image>().enabled = false;
        confirmPassword.contentType = TMP_InputField.ContentType.Password;

        // Every tab switch clears all fields, hidden ones included, so no text carries over
        // between login and register.
        TMP_InputField[] allFields = { firstName, lastName, email, password, confirmPassword };
        foreach (TMP_InputField field in allFields)
        {
            if (field != null)
                field.text = string.Empty;
        }

        // The TV focus routes are rebuilt to match the fields that are now visible.
        if (isRegister)
            TvFocusManager.Instance.SetupRegisterNavigation();
        else
            TvFocusManager.Instance.SetupLoginNavigation();
    }


    void HandleTabNavigation()
    {
        // Acts only on the Tab key, and only while the login screen is up and neither popup is
        // open, so Tab never moves focus behind a popup.
        if (Input.GetKeyDown(KeyCode.Tab) &&
            screenManager.purpleLogInScreen.activeInHierarchy &&
            (!registerCompletePopup.activeInHierarchy && !forgetPasswordPopup.activeInHierarchy))
        {
            GameObject currentSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

            TMP_InputField nextField = null;

            // Login order is email, password, submit. Register order is first name, last name,
            // email, password, confirm, submit. When focus is anywhere else, including the submit
            // button, Tab does nothing.
            if (!isRegister)
            {
                if (currentSelected == email.gameObject)
                    nextField = password;
                else if (currentSelected == password.gameObject)
                    SetFocus(submitButton);
            }
            else
            {
                if (currentSelected == firstName.gameObject)
                    nextField = lastName;
                else if (currentSelected == lastName.gameObject)
                    nextField = email;
                else if (currentSelected == email.gameObject)
                    nextField = password;
                else if (currentSelected == password.gameObject)
                    nextField = confirmPassword;
                else if (currentSelected == confirmPassword.gameObject)
                    SetFocus(submitButton);
            }

            if (nextField != null)
                SetFocus(nextField);
        }
    }

    public void Button_Skip()
    {
        screenManager.SetActiveScreen(screenManager.allLoginsScreen);
    }

    public void Button_Submit()
    {
        if (isRegister) Register();
        else Login();
    }

    bool ValidateRegisterInputs()
    {
        (TMP_InputField field, string errorMessage)[] inputs = {
            (firstName, SettingManager.GetLocalized("Enter_First_Name")),
            (lastName, SettingManager.GetLocalized("Enter_Last_Name")),
            (email, SettingManager.GetLocalized("Enter_Email")),
            (password, SettingManager.GetLocalized("Enter_Password")),
            (confirmPassword, SettingManager.GetLocalized("Enter_Confirm_Password"))
        };

        // Checks stop at the first failure, so only one toast ever shows. Empty fields are checked
        // in form order, then email format, then a trimmed password shorter than 6 characters,
        // then an exact match of the untrimmed password and confirmation.
        foreach (var (field, errorMessage) in inputs)
        {
            if (string.IsNullOrWhiteSpace(field.text))
            {
                PurpleLoginToast(errorMessage);
                return false;
            }
        }

        if (!IsValidEmail(email.text))
        {
            PurpleLoginToast(SettingManager.GetLocalized("Enter_Valid_Email"));
            return false;
        }
        else if (password.text.Trim().Length < 6)
        {
            PurpleLoginToast(SettingManager.GetLocalized("Password_ShouldBe_6"));
            return false;
        }
        else if (password.text != confirmPassword.text)
        {
            PurpleLoginToast(SettingManager.GetLocalized("Password_Not_Matched"));
            return false;
        }


        return true;
    }

    void Register()
    {
        if (!ValidateRegisterInputs()) return;

        // Both callbacks below turn this loader off again.
        ScreenLoader.IsActive(true);
        WWWForm form = new WWWForm();
        form.AddField("first_name", firstName.text.Trim());
        form.AddField("last_name", lastName.text.Trim());
        form.AddField("email", email.text.Trim());
        form.AddField("password", password.text.Trim());

        string apiUrl = screenManager.endPointData.endpoint.login + "/api/register";
        Debug.Log("ApiCall: " + apiUrl);

        SDKTest.SendApiRequest(apiUrl, SDKTest.RequestType.POST, null, null, form,
        (string response) =>
        {
            ScreenLoader.IsActive(false);
            // Success is judged by a substring of the reply text. Any other successful reply only
            // hides the loader and leaves the form unchanged.
            if (response.Contains("registered successfully"))
            {
                Debug.Log("Registered Successfully");
                SDKTest.SavePurplePassword(password.text);
                registerMail.text = email.text + "";
                registerCompletePopup.SetActive(true);
                // The popup's first child is shrunk to zero, then grown back to full size over
                // 0.25 seconds with an overshooting ease.
                registerCompletePopup.transform.GetChild(0).transform.localScale = Vector3.zero;
                registerCompletePopup.transform.GetChild(0).transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            }
        },
 (string error) =>
 {
     ScreenLoader.IsActive(false);
     Debug.LogError(error);
     // Only an error containing "already been taken" gets its own message; every other failure
     // shows the general registration-failed text.
     string errorMessage = error.Contains("already been taken")
         ? SettingManager.GetLocalized("Email_Already_Taken")
         : SettingManager.GetLocalized("Registration_Failed");

     PurpleLoginToast(errorMessage);
 },
 false
);
    }


    public void Button_CheckStatus()
    {
        // Returning to the login tab also clears every field, and then the register-complete popup
        // closes.
        Button_Login_Register(0);
        registerCompletePopup.SetActive(false);
    }

    /// <summary>
    /// Uses the same order as registration but without the name, length or match checks: empty
    /// email, empty password, then email format.
    /// </summary>
    bool ValidateLoginInputs()
    {
        if (string.IsNullOrWhiteSpace(email.text))
        {
            PurpleLoginToast(SettingManager.GetLocalized("Enter_Email"));
            return false;
        }
        if (string.IsNullOrWhiteSpace(password.text))
        {
            PurpleLoginToast(SettingManager.GetLocalized("Enter_Password"));
            return false;
        }

        if (!IsValidEmail(email.text))
        {
            PurpleLoginToast(SettingManager.GetLocalized("Enter_Valid_Email"));
            return false;
        }

        return true;
    }

    void Login()
    {
        if (!ValidateLoginInputs()) return;

        // On a successful login the loader stays on through the media step; MediaLogin's callbacks
        // or the error handler below turn it off.
        ScreenLoader.IsActive(true);
        WWWForm form = new WWWForm();
        form.AddField("email", email.text.Trim());
        form.AddField("password", password.text.Trim());

        string apiUrl = screenManager.endPointData.endpoint.login + "/api/login";
        Debug.Log("ApiCall: " + apiUrl);

        SDKTest.SendApiRequest(apiUrl, SDKTest.RequestType.POST, null, null, form,
        (string response) =>
        {
            Debug.Log("Login Response received");

            
            // This is reset on every reply to the login request, before the reply text is checked.
            SettingManager.KeepCloudPlaylistAsLocal = 0;

            if (response.Contains("Login Successfully"))
            {
                // JsonUtility fills only fields whose names match the reply's keys.
                // data.access_token is not set here; MediaLogin fills it in.
                purpleLogin = JsonUtility.FromJson<PurpleLoginDataClass>(response);
                SDKTest.SavePurplePassword(password.text);
                Debug.Log("Go for Media login");
                MediaLogin();
            }
        },
        (string error) =>
        {
            ScreenLoader.IsActive(false);
            Debug.LogError(error);
            // The error text is matched against these phrases in order, and the first match picks
            // the toast. Anything unmatched falls through to the general login-failed message.
            if (error.Contains("Invalid email or password"))
            {
                PurpleLoginToast(SettingManager.GetLocalized("Invalid_Email_Password"));
                return;
            }
            else if (error.Contains("verify your email"))
            {
                PurpleLoginToast(SettingManager.GetLocalized("Verify_Your_Email"));
                return;
            }
            else if (error.Contains("Invalid credentials"))
            {
                PurpleLoginToast(SettingManager.GetLocalized("Invalid_Credentials"));
                return;
            }
            else if (error.Contains("User not found"))
            {
                PurpleLoginToast(SettingManager.GetLocalized("User_Not_Found"));
                return;
            }
            else if (error.Contains("Email not registered"))
            {
                PurpleLoginToast(SettingManager.GetLocalized("Email_Not_Registered"));
                return;
            }
            else if (error.Contains("Your account is inactive"))
            {
                PurpleLoginToast(SettingManager.GetLocalized("Your_Account_Nnactive"));
                return;
            }
            else
            {
                PurpleLoginToast(SettingManager.GetLocalized("Login_Failed"));
            }
        }, false);
    }

    /// <summary>
    /// Called after an account login and again after a media registration. It uses the account
    /// user_id as the media username.
    /// </summary>
    void MediaLogin()
    {
        string apiUrl = screenManager.endPointData.endpoint.cloud + "/login";
        Debug.Log("ApiCall: " + apiUrl);

        // The same JSON string is passed on to RegisterMediaUser, so registration and the retried
        // login send identical credentials.
        string json = "{\"username\":\"" + purpleLogin.data.user.user_id + "\",\"password\":\"YOUR_MEDIA_SERVICE_PASSWORD\"}";
        Debug.Log("URL_Json:=> username " + purpleLogin.data.user.user_id)
        ;

        SDKTest.SendApiRequest(apiUrl, SDKTest.RequestType.POST, new Dictionary<string, string> { { "Content-Type", "application/json" } }, json, null,
        (string mediaLoginResponse) =>
        {
            ScreenLoader.IsActive(false);
            JObject jsonObject = JObject.Parse(mediaLoginResponse);
            // The null-conditional stores null when the reply has no access_token instead of
            // throwing. JObject.Parse still throws on a reply that is not JSON.
            string accessToken = jsonObject["access_token"]?.ToString();
            purpleLogin.data.access_token = accessToken;
            Debug.Log("access_token received");

            // The saved object combines the account login data with the media token.
            SDKTest.SavePurpleLogin(purpleLogin);

            PurpleLoginToast(SettingManager.GetLocalized("Login_Success"));
            playlistManager.CreatePlaylistObj(false);

        },
        (string mediaLoginError) =>
        {

            Debug.LogError(mediaLoginError);
            // A bad-credentials reply leads to media registration, and the loader stays on while
            // it runs. Every other error ends the attempt here and hides the loader.
            if (mediaLoginError.Contains("Bad username or password"))
            {
                //If not logged in then attepmpt for register
                Debug.Log("Go for Media register");
                RegisterMediaUser(json);
            }
            else
            {
                ScreenLoader.IsActive(false);

                // Only the rate-limit phrase gets its own message; other media errors show the
                // general one.
                if (mediaLoginError.Contains("You have exceeded the rate limit. Please try again later"))
                {
                    PurpleLoginToast(SettingManager.GetLocalized("Exceeded_Rate_Limit"));
                }
                else
                {
                    PurpleLoginToast(SettingManager.GetLocalized("Something_Wrong"));
                }
            }
        }, true);
    }

    /// <summary>
    /// Posts the username/password JSON that MediaLogin built to the media register route. A reply
    /// containing "User registered successfully" retries MediaLogin with it.
    /// </summary>
    void RegisterMediaUser(string json)
    {
        string apiUrl = screenManager.endPointData.endpoint.cloud + "/register";
        Debug.Log("ApiCall: " + apiUrl);

        SDKTest.SendApiRequest(apiUrl, SDKTest.RequestType.POST, new Dictionary<string, string> { { "Content-Type", "application/json" } }, json, null,
       (string res) =>
       {
           if (res.Contains("User registered successfully"))
           {
               Debug.Log("User registered successfully");
               MediaLogin();
           }
       },
        (string error) =>
        {
            Debug.LogError(error);
            ScreenLoader.IsActive(false);
            PurpleLoginToast(SettingManager.GetLocalized("Something_Wrong"));
        }, true);
    }
    public void Button_ForgetPassword()
    {
        // Clears the previous address, then opens the popup with the same scale-in animation as
        // the register popup and puts the caret in the email field.
        emailForForget.text = string.Empty;
        forgetPasswordPopup.SetActive(true);
        forgetPasswordPopup.transform.GetChild(0).transform.localScale = Vector3.zero;
        forgetPasswordPopup.transform.GetChild(0).transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);

        emailForForget.Select();
    }

    public void Button_SendMail()
    {
        // Only emptiness is checked here, and the text is sent exactly as typed.
        if (string.IsNullOrWhiteSpace(emailForForget.text))
        {
            PurpleLoginToast(SettingManager.GetLocalized("Enter_Email"));
            return;
        }

        ScreenLoader.IsActive(true);
        WWWForm form = new WWWForm();
        form.AddField("email", emailForForget.text);
        string apiUrl = screenManager.endPointData.endpoint.login + "/api/forgot-password";
        Debug.Log("ApiCall: " + apiUrl);
        SDKTest.SendApiRequest(apiUrl,SDKTest.RequestType.POST, null, null, form,
        (string response) =>
        {
            ScreenLoader.IsActive(false);
            // The popup closes only when the reply contains this exact phrase; other successful
            // replies just hide the loader.
            if (response.Contains("Password Reset link has been sent to  User Email id"))
            {
                PurpleLoginToast(SettingManager.GetLocalized("PasswordReset_Link_Has_Been_Sent"));
                forgetPasswordPopup.SetActive(false);
            }
        },
         (string error) =>
         {
             ScreenLoader.IsActive(false);
             Debug.LogError(error);
             // Only the no-associated-user phrase gets its own message; every other failure shows
             // the general one.
             string errorMessage = error.Contains("No User Is asoociated with this account")
                 ? SettingManager.GetLocalized("No_User_Asoociated_With_This_Account")
                 : SettingManager.GetLocalized("Something_Wrong");

             PurpleLoginToast(errorMessage);
         },
         false
        );
    }
    #endregion
    public void Button_Login_Register_ForSetting(int tab)
    {
        // Entry point from settings. It marks FromSetting so the next back press returns to
        // settings, then sets up the requested tab.
        FromSetting = true;
        Button_Login_Register(tab);
    }
    public void CheckBackCall()
    {
        // Does nothing unless the login screen is active.
        if (screenManager.purpleLogInScreen.activeInHierarchy)
        {
            if (FromSetting)
            {
                // The flag is cleared right away, while the screen switch happens 0.5 seconds
                // later through the coroutine.
                StartCoroutine(OpenSettingScreenAfterDelay(0.5f));
                FromSetting = false;
                return;
            }


            // When the screen was not opened from settings, back offers to quit. Confirming calls
            // Application.Quit, and cancel passes no action.
            screenManager.ShowExitPopup(SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Exit_Note"), SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Cancel"), () => Application.Quit(), null);
        }
    }

    IEnumerator OpenSettingScreenAfterDelay(float delay)
    {
        // WaitForSeconds uses scaled time, so the switch waits as long as the time scale stays at
        // 0.
        yield return new WaitForSeconds(delay);
        screenManager.SetActiveScreen(screenManager.settingScreen);
    }
}


/// <summary>
/// Shape of the account login reply as JsonUtility reads it. data holds the session token and the
/// user record, and access_token is added from the media login before saving.
/// </summary>
[Serializable]
public class PurpleLoginDataClass
{
    public PL_DataClass data;
}

[Serializable]
public class PL_DataClass
{
    public string token;
    public PL_UserClass user;
    public string access_token;
}

[Serializable]
public class PL_UserClass
{
    public string user_id;
    public string customer_id;
    public string first_name;
    public string last_name;
    public string email;
    public string profile_picture;
    public string phone_no;
    public int status;
    public string deleted_at;
}
