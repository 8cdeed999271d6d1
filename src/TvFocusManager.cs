/*
 * Sets up TV focus behaviour, with every step gated by SDKTest.IsAndroidTV(). Awake publishes the
 * component as Instance, shows the back buttons only off TV, and on TV makes every input field
 * hide the mobile input overlay. On TV, Start reshapes the login scroll into a centred column 320
 * units wide. Update calls Focus each frame on the selected object's TvButtonFocus. Each public
 * Setup method replaces the navigation of one form layout's controls with explicit up, down, left
 * and right links through SetNav. Controls shared between layouts keep whichever links were set
 * last.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class TvFocusManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no duplicate check, so the last instance to wake replaces any earlier
    /// one.
    /// </summary>
    public static TvFocusManager Instance;

    [SerializeField] private GameObject currentSelectedGameObject ;
    [SerializeField] private GameObject[] backButtons;

    [Header("Purple Login")]
    [SerializeField] private Button p_loginBtn;
    [SerializeField] private Button p_registerBtn;
    [SerializeField] private TMP_InputField p_firstNameInput;
    [SerializeField] private TMP_InputField p_lastNameInput;
    [SerializeField] private TMP_InputField p_emailInput;
    [SerializeField] private TMP_InputField p_passwordInput;
    [SerializeField] private Button p_passwordEyeBtn;
    [SerializeField] private TMP_InputField p_confirmPasswordInput;
    [SerializeField] private Button p_confirmPasswordEyeBtn;
    [SerializeField] private Button p_forgotPasswordBtn;
    [SerializeField] private Button p_skipBtn;
    [SerializeField] private Button p_submitBtn;

    [Header("All Login")]
    [SerializeField] private RectTransform allLoginScroll;

    [SerializeField] private TMP_InputField al_playlistNameInput;
    [SerializeField] private TMP_Dropdown al_serverSelectionDropdown;
    [SerializeField] private TMP_InputField al_usernameInput;
    [SerializeField] private TMP_InputField al_passwordInput;
    [SerializeField] private Button al_PasswordEyeBtn;
    [SerializeField] private TMP_InputField al_URLInput;
    [SerializeField] private Button al_submitBtn;

    [SerializeField] private Button al_changeCodeBtn;
    [SerializeField] private Button al_LoginBtn;


    private void Awake()
    {
        Instance = this;

        ActiveBackButtons(!SDKTest.IsAndroidTV());

        if (SDKTest.IsAndroidTV())
        {
            // The true argument includes inactive objects, so fields on hidden screens are
            // covered; fields created after Awake are not.
            var allInputFields = FindObjectsOfType<TMP_InputField>(true);
            foreach (var input in allInputFields)
            {
                input.shouldHideMobileInput = true;
            }
        }
    }

    private void Start()
    {
        if (SDKTest.IsAndroidTV() && allLoginScroll != null)
        {
            // Anchors must change before SetSizeWithCurrentAnchors, which measures size relative
            // to them. With both x anchors at 0.5, the 320 becomes a plain width, and the y
            // anchors from 0 to 1 let the zeroed offsets stretch it to full height.
            allLoginScroll.anchorMin = new Vector2(0.5f, 0f);
            allLoginScroll.anchorMax = new Vector2(0.5f, 1f);
            allLoginScroll.pivot = new Vector2(0.5f, 0.5f);
            allLoginScroll.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 320f);
            // Only the y offsets are zeroed, which keeps the x offsets the width call just
            // produced.
            allLoginScroll.offsetMin = new Vector2(allLoginScroll.offsetMin.x, 0f);
            allLoginScroll.offsetMax = new Vector2(allLoginScroll.offsetMax.x, 0f);
        }
    }

    private void Update()
    {
        if (SDKTest.IsAndroidTV())
        {
            // Only Focus is called here; defocusing is left to the deselect event that
            // TvButtonFocus handles.
            currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            if (currentSelectedGameObject!=null && currentSelectedGameObject.TryGetComponent<TvButtonFocus>(out TvButtonFocus tvButtonFocus))
            {
                tvButtonFocus.Focus();
            }
        }
    }

    private void ActiveBackButtons(bool active)
    {
        foreach (var item in backButtons)
        {
            item.SetActive(active);
        }
    }

    public void SetupLoginNavigation()
    {
        if (!SDKTest.IsAndroidTV()) return;

        SetNav(p_loginBtn, null, p_emailInput, p_registerBtn, null);
        SetNav(p_registerBtn, null, p_emailInput, null, p_loginBtn);

        SetNav(p_emailInput, p_loginBtn, p_passwordInput, null, null);

        // The eye button sits to the right of the password field, and down from either one reaches
        // the forgot-password button.
        SetNav(p_passwordInput, p_emailInput, p_forgotPasswordBtn, p_passwordEyeBtn, null);
        SetNav(p_passwordEyeBtn, p_emailInput, p_forgotPasswordBtn, null, p_passwordInput);

        SetNav(p_forgotPasswordBtn, p_passwordInput, p_submitBtn, null, null);

        // Submit and skip share the bottom row, with skip on the left; both go up to the
        // forgot-password button.
        SetNav(p_submitBtn, p_forgotPasswordBtn, null, null, p_skipBtn);
        SetNav(p_skipBtn, p_forgotPasswordBtn, null, p_submitBtn, null);
    }

    public void SetupRegisterNavigation()
    {
        if (!SDKTest.IsAndroidTV()) return;

        SetNav(p_loginBtn, null, p_firstNameInput, p_registerBtn, null);
        // In this layout login sits above first name and register above last name, and the two
        // name fields form one row.
        SetNav(p_registerBtn, null, p_lastNameInput, null, p_loginBtn);

        SetNav(p_firstNameInput, p_loginBtn, p_emailInput, p_lastNameInput, null);
        SetNav(p_lastNameInput, p_registerBtn, p_emailInput, null, p_firstNameInput);

        SetNav(p_emailInput, p_firstNameInput, p_passwordInput, null, null);

        SetNav(p_passwordInput, p_emailInput, p_confirmPasswordInput, p_passwordEyeBtn, null);
        SetNav(p_passwordEyeBtn, p_emailInput, p_confirmPasswordInput, null, p_passwordInput);

        // The confirm field repeats the password row's layout, with its own eye button to the
        // right.
        SetNav(p_confirmPasswordInput, p_passwordInput, p_submitBtn, p_confirmPasswordEyeBtn, null);
        SetNav(p_confirmPasswordEyeBtn, p_passwordInput, p_submitBtn, null, p_confirmPasswordInput);

        SetNav(p_submitBtn, p_confirmPasswordInput, null, null, p_skipBtn);
        SetNav(p_skipBtn, p_confirmPasswordInput, null, p_submitBtn, null);
    }

    public void SetupXstremNavigation()
    {
        if (!SDKTest.IsAndroidTV()) return;

        SetNav(al_playlistNameInput, null, al_usernameInput, null, null);

        SetNav(al_usernameInput, al_playlistNameInput, al_passwordInput, null, null);

        SetNav(al_passwordInput, al_usernameInput, al_URLInput, al_PasswordEyeBtn, null);
        SetNav(al_PasswordEyeBtn, al_usernameInput, al_URLInput, null, al_passwordInput);

        SetNav(al_URLInput, al_passwordInput, al_submitBtn, null, null);

        // Submit has only an up link, so left, right and down are blocked from it.
        SetNav(al_submitBtn, al_URLInput, null, null, null);
    }

    public void SetupM3UNavigation()
    {
        if (!SDKTest.IsAndroidTV()) return;

        SetNav(al_playlistNameInput, null, al_usernameInput, null, null);
        // This layout has no password row, so username leads straight to the URL field.
        SetNav(al_usernameInput, al_playlistNameInput, al_URLInput, null, null);
        SetNav(al_URLInput, al_usernameInput, al_submitBtn, null, null);

        SetNav(al_submitBtn, al_URLInput, null, null, null);

    }

    public void SetupLoginWithCodeNavigation()
    {
        if (!SDKTest.IsAndroidTV()) return;

        // Only the username field and submit are linked, so any other visible control cannot be
        // reached by directional input from them.
        SetNav(al_usernameInput, null, al_submitBtn, null, null);
        SetNav(al_submitBtn, al_usernameInput, null, null, null);
    }

    public void SetupLoginWithCode_WithoutServer_Navigation()
    {
        if (!SDKTest.IsAndroidTV()) return;

        SetNav(al_usernameInput, null, al_passwordInput, null, null);
        SetNav(al_passwordInput, al_usernameInput, al_LoginBtn, al_PasswordEyeBtn, null);
        SetNav(al_PasswordEyeBtn, al_usernameInput, al_LoginBtn, null, al_passwordInput);
        // Login and change-code share one row, with change-code on the left, and both go up to the
        // password field.
        SetNav(al_LoginBtn, al_passwordInput, null, null, al_changeCodeBtn);
        SetNav(al_changeCodeBtn, al_passwordInput, null, null, al_LoginBtn);
    }

    /// <summary>
    /// Parameters run current, up, down, right, left. A null current is skipped, so a form can
    /// leave unused controls unassigned.
    /// </summary>
    private void SetNav(Selectable current, Selectable up, Selectable down, Selectable right, Selectable left)
    {
        if (current == null) return;

        // A new Navigation discards any mode or links set in the Inspector. In Explicit mode a
        // null neighbour blocks movement in that direction.
        Navigation nav = new Navigation();
        nav.mode = Navigation.Mode.Explicit;
        nav.selectOnUp = up;
        nav.selectOnDown = down;
        nav.selectOnLeft = left;
        nav.selectOnRight = right;

        current.navigation = nav;
    }
}
