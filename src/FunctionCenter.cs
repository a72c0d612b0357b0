/*
 * Builds the floating function menu and switches the metronome and standard-play tools on and off.
 * Awake publishes the single instance, and Start looks up every button and panel by object name.
 * Update hides the main button whenever the login page is active. Clicking the main button opens
 * or closes the menu unless it is being dragged. The static methods are called back from the
 * MetronomeButton and StandardButton setters and need both Awake and Start to have run.
 */
using UnityEngine;
using UnityEngine.UI;

public class FunctionCenter : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Every static method below reads its fields through this reference, so a call
    /// before Awake throws, and a call before Start finds the fields still null.
    /// </summary>
    public static FunctionCenter instance;

    GameObject m_CanvasRoot;
    Transform m_BtnMain;

    Transform m_MenuRoot;
    Transform m_ClosePanelArea;

    MetronomeButton m_MenuBtn_Metronome;


    Transform m_Btn_Metronome;

    Transform m_Panel_Metronome;

    StandardButton m_MenuBtn_Standard;
    Transform m_Btn_Standard;

    bool m_IsMainBtnDragging;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Init();
    }

    void Update()
    {
        // This runs every frame, so the main button disappears while the login page is active and
        // comes back when the page closes. UIManager.instance must already exist.
        m_BtnMain.gameObject.SetActive(!UIManager.instance.m_PC_Page_Login.activeSelf);
    }

    void Init()
    {
        // GameObject.Find returns only active objects, so this canvas and the metronome and
        // standard canvases must be active when Start runs, or the lookups below get null.
        m_CanvasRoot = GameObject.Find("Canvas_FunctionCenter");

        m_BtnMain = Utils.GetComponentByName<Transform>(m_CanvasRoot, "Btn_Main", true);
        m_MenuRoot = Utils.GetComponentByName<Transform>(m_CanvasRoot, "Menu", true);
        m_ClosePanelArea = Utils.GetComponentByName<Transform>(m_CanvasRoot, "Img_CloseArea", true);

        m_MenuBtn_Metronome = Utils.GetComponentByName<MetronomeButton>(m_CanvasRoot, "Btn_Metronome", true);

        m_Btn_Metronome = Utils.GetComponentByName<Transform>(GameObject.Find("Canvas_Metronome"), "Metronome", true);

        m_Panel_Metronome = Utils.GetComponentByName<Transform>(GameObject.Find("Canvas_Metronome"), "ConfigPage", true);

        m_MenuBtn_Standard = Utils.GetComponentByName<StandardButton>(m_CanvasRoot, "Btn_Standard", true);
        m_Btn_Standard = Utils.GetComponentByName<Transform>(GameObject.Find("Canvas_Standard"), "Btn_PlayStandard", true);
    }

    public void BtnEvent_MainBtn_OnClick()
    {
        // A click that arrives while a drag is in progress is ignored, so moving the button does
        // not also toggle the menu.
        if (!m_IsMainBtnDragging)
        {
            m_MenuRoot.gameObject.SetActive(!m_MenuRoot.gameObject.activeSelf);
            // The close area copies the state the menu has just taken, so it is visible exactly
            // while the menu is open.
            m_ClosePanelArea.gameObject.SetActive(m_MenuRoot.gameObject.activeSelf);
        }
    }

    public void BtnEvent_OpenUserCenter()
    {
        ShowUserCenterPanel();
        // Opening the user center also hides the metronome and its config page and closes the
        // menu.
        m_Btn_Metronome.gameObject.SetActive(false);
        m_Panel_Metronome.gameObject.SetActive(false);

        m_MenuRoot.gameObject.SetActive(false);
        m_ClosePanelArea.gameObject.SetActive(false);
    }

    public void ShowUserCenterPanel()
    {
        UserCenter.instance.m_ContainerRoot.SetActive(true);
    }

    public static void OpenPanel_Metronome()
    {
        // Reached through MetronomeButton.ButtonState. The menu and close area are closed first so
        // that only the metronome shows.
        instance.m_MenuRoot.gameObject.SetActive(false);
        instance.m_ClosePanelArea.gameObject.SetActive(false);
        instance.m_Btn_Metronome.gameObject.SetActive(true);
        instance.m_Panel_Metronome.gameObject.SetActive(true);
    }

    public static void ClosePanel_Metronome()
    {
        instance.m_Btn_Metronome.gameObject.SetActive(false);
        instance.m_Panel_Metronome.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reached through StandardButton.ButtonState. Like the metronome, this closes the menu before
    /// showing the play button.
    /// </summary>
    public static void DisplayBtn_Standard()
    {
        instance.m_MenuRoot.gameObject.SetActive(false);
        instance.m_ClosePanelArea.gameObject.SetActive(false);
        instance.m_Btn_Standard.gameObject.SetActive(true);
    }

    public static void HideBtn_Standard()
    {
        instance.m_Btn_Standard.gameObject.SetActive(false);
    }

    public void TriggerEvent_MainBtn_OnDrag()
    {
        // This sets the world position to the mouse's screen position. It follows the pointer only
        // where the canvas maps world units to screen pixels.
        m_BtnMain.position = Input.mousePosition;
    }

    public void TriggerEvent_MainBtn_OnStartDrag()
    {
        m_IsMainBtnDragging = true;
    }

    public void TriggerEvent_MainBtn_OnEndDrag()
    {
        m_IsMainBtnDragging = false;
    }

    public void TriggerEvent_MenuRoot_OnDrag()
    {
        m_MenuRoot.position = Input.mousePosition;
    }

    public void TriggerEvent_UserCenterPanel_OnClose()
    {
        m_MenuRoot.gameObject.SetActive(false);
        m_ClosePanelArea.gameObject.SetActive(false);
    }

    /// <summary>
    /// Setting the state also runs the button's setter, which opens or closes the metronome panel,
    /// so this is more than a color change.
    /// </summary>
    public static void SetMetreMenuBtnState(bool _enable)
    {
        instance.m_MenuBtn_Metronome.ButtonState = _enable;
    }

    public static void SetStandardMenuBtnState(bool _enable)
    {
        instance.m_MenuBtn_Standard.ButtonState = _enable;
    }
}
