/*
 * Constructs the whole object tree before any script runs. Build makes one inactive root per
 * manager type, adds hand-built canvases, and has LayOutPanels place the panels, buttons and
 * values that scripts look up by name. It then fills every remaining null public or
 * [SerializeField] field by reflection with a child named after the field. Prefab fields get their
 * child under the inactive s_Prefabs root instead. The order matters: anything laid out by hand is
 * already non-null, so the generic fill leaves it alone. Roots become active only at the end,
 * after every field is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene the scripts expect, as Unity would load it: each manager on its object, each null
/// serialized field filled with a child named after the field carrying that component (prefab fields
/// with a prefab kept under an inactive root), then by hand the layouts that the code looks up by name.
/// </summary>
public static class Scene
{
    /// <summary>Inactive root that keeps prefabs out of the running scene.</summary>
    private static GameObject s_Prefabs;
    /// <summary>
    /// Set by BuildFunctionCenter and wired to the keyboard panel in LayOutPanels; Build calls them
    /// in that order.
    /// </summary>
    private static Button s_KeyboardButton;

    /// <summary>Components whose fields the scripts find by child name themselves.</summary>
    private static readonly HashSet<Type> s_SelfWired = new HashSet<Type> { typeof(MetronomeController) };

    /// <summary>Script fields that the code sets at run time (back references, the current item).</summary>
    private static readonly HashSet<string> s_RuntimeRefs = new HashSet<string> { "m_MyCalendar", "controller", "btnHelper" };

    public static void Build()
    {
        // Created first because FillField and Key parent prefabs under it; being inactive keeps
        // prefab components from running.
        s_Prefabs = Go("Prefabs");
        s_Prefabs.SetActive(false);

        var roots = new List<GameObject>();
        foreach (var type in new[] { typeof(DataManager), typeof(MainManager), typeof(LoginManager), typeof(NoticeManager),
            typeof(VideoContainerManager), typeof(RegisterManager), typeof(DrawerManager), typeof(FolderManager),
            typeof(LabelBtnManager), typeof(VideoManager), typeof(AudioManager), typeof(ListenAndSing), typeof(DynamicNoteManager),
            typeof(DynamicNoteUIManager), typeof(UserCenter), typeof(UpdateManager), typeof(WeChatManager), typeof(PianoKeyboardUIManager),
            typeof(PrivacyPolicyHandler), typeof(UserAgreementHandler) })
        {
            // Each manager root is named after its type and kept inactive until all wiring is
            // done.
            var go = Go(type.Name);
            go.SetActive(false);
            go.AddComponent(type);
            roots.Add(go);
        }
        // These canvases create their own named children; their components are also filled
        // generically below.
        roots.Add(BuildUI());
        roots.Add(BuildWeChatPay());
        roots.Add(BuildFunctionCenter());
        roots.Add(BuildMetronome());
        roots.Add(BuildStandard());
        var weChat = Go("WeChatComponent");
        weChat.SetActive(false);
        weChat.AddComponent<WeChatComponent>();
        roots.Add(weChat);

        // Must run before the generic fill so that its hand-placed fields count as set and get no
        // duplicate child.
        LayOutPanels(roots);
        foreach (var root in roots)
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true).ToList()) Fill(c, 0);
        // These prefabs are created after the fill pass, so their components' fields are not
        // filled generically.
        RegisterPrefabs();
        // Activated last, once every root is complete.
        foreach (var root in roots) root.SetActive(true);
    }

    // ---- generic filling ----

    private static bool IsScript(Type t) => t.Assembly != typeof(GameObject).Assembly;

    private static void Fill(Component c, int depth)
    {
        // The depth limit stops recursion through script fields that lead to more script fields;
        // self-wired types find their own children and are skipped.
        if (depth > 4 || s_SelfWired.Contains(c.GetType())) return;
        // Walks up the inheritance chain while the type is a script type. DeclaredOnly visits each
        // field once, and readonly fields are never written.
        for (var t = c.GetType(); t != null && IsScript(t); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly) FillField(c, f, null, depth);
    }

    /// <summary>Fills a null field with a new child named after it (under <paramref name="parent"/>, or the component's object).</summary>
    private static void FillField(Component c, FieldInfo f, Transform parent, int depth)
    {
        // Unity's bool conversion treats a destroyed object as empty, so only a live reference is
        // kept.
        if (f.GetValue(c) is UnityEngine.Object o && o) return;
        // Script fields whose name contains "Cur" or appears in s_RuntimeRefs are assigned by the
        // code at run time and stay null.
        if (IsScript(f.FieldType) && (f.Name.Contains("Cur") || s_RuntimeRefs.Contains(f.Name))) return;
        bool prefab = f.Name.Contains("Prefab");
        // Prefab fields always go under s_Prefabs, ignoring any parent given; other fields use the
        // given parent, or else the component's own object.
        parent = prefab ? s_Prefabs.transform : parent ?? c.transform;
        // Only GameObject fields and concrete Component types get a child; numbers, strings,
        // collections and abstract types are left as they are.
        if (f.FieldType != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract)) return;
        var go = Go(f.Name, parent);
        // For example, "m_Panel_Type1" starts inactive because its name contains "Panel".
        if (!prefab && Hidden(f.Name)) go.SetActive(false);
        if (f.FieldType == typeof(GameObject)) { f.SetValue(c, go); return; }
        // Transform-typed fields take the new object's own transform instead of an added
        // component.
        var comp = typeof(Transform).IsAssignableFrom(f.FieldType) ? go.transform : Add(go, f.FieldType);
        f.SetValue(c, comp);
        // A nested script component is filled in turn, one level deeper.
        if (IsScript(f.FieldType)) Fill(comp, depth + 1);
    }

    /// <summary>Lays out a panel field with the named fields inside it (the rest are filled generically).</summary>
    private static GameObject Group(Component c, string panelField, params string[] fields)
    {
        // Fills the panel field first, unless it already holds an object, and then reads it back.
        FillField(c, Field(c, panelField), null, 0);
        // A Component field gives its GameObject, and a GameObject field is used as it is.
        var panel = Field(c, panelField).GetValue(c) is Component pc ? pc.gameObject : (GameObject)Field(c, panelField).GetValue(c);
        Into(c, panel, fields);
        return panel;
    }

    /// <summary>The prefab a field holds, filled now.</summary>
    private static GameObject FillPrefab(Component c, string field)
    {
        var f = Field(c, field);
        FillField(c, f, null, 0);
        // Assumes the field holds a Component; a GameObject field would fail this cast.
        return ((Component)f.GetValue(c)).gameObject;
    }

    /// <summary>Wires a button field to a public handler, as the inspector does.</summary>
    private static void Wire(Component c, string buttonField, string handler) =>
        ((Button)Field(c, buttonField).GetValue(c)).onClick.AddPersistentListener(c, handler);

    /// <summary>Fills the named fields with children of <paramref name="parent"/>.</summary>
    private static void Into(Component c, GameObject parent, params string[] fields)
    {
        // Fields that are already set are left where they are, so listing them here does not move
        // them.
        foreach (var name in fields) FillField(c, Field(c, name), parent.transform, 0);
    }

    /// <summary>
    /// Names containing "Panel", "ContainerRoot" or "Lock" start inactive, like closed panels.
    /// </summary>
    private static bool Hidden(string fieldName) => fieldName.Contains("Panel") || fieldName.Contains("ContainerRoot") || fieldName.Contains("Lock");

    // ---- helpers ----

    private static GameObject Go(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Without a parent the object becomes a root.
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>Adds a component; selectables get the Image they draw with, as Unity's UI objects have.</summary>
    private static Component Add(GameObject go, Type type)
    {
        // The Image is added before the selectable and only when none is present.
        if (typeof(Selectable).IsAssignableFrom(type) && go.GetComponent<Image>() == null) go.AddComponent<Image>();
        var c = go.AddComponent(type);
        // A ScrollRect gets Viewport/Content children, with content pointing at Content.
        if (c is ScrollRect scroll) scroll.content = (RectTransform)Go("Content", Go("Viewport", go.transform).transform).transform;
        return c;
    }

    private static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

    /// <summary>
    /// Creates a named child under parent and adds T through Add, so selectables also get their
    /// Image.
    /// </summary>
    private static T Child<T>(Transform parent, string name) where T : Component => Add<T>(Go(name, parent));

    /// <summary>
    /// Returns the same object so it can be chained inside expressions.
    /// </summary>
    private static GameObject Hide(GameObject go) { go.SetActive(false); return go; }

    /// <summary>A field of a component, public or serialized private.</summary>
    private static FieldInfo Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>
    /// An unknown field name makes Field return null, and the SetValue call then throws.
    /// </summary>
    private static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

    // ---- hand-built layouts ----

    /// <summary>Names of the categories UIManager looks up, by the label page they belong to.</summary>
    private static readonly string[][] s_Categories =
    {
        new[] { "顺风耳使用攻略", "乐理学乐园", "一起唱起来", "音乐会客厅", "艺考声乐伴奏音频" },
        new[] { "单音", "音程", "和弦", "节奏", "旋律" },
        new[] { "视唱教程", "音准测评", "旋律片段视唱", "流行", "古典", "音程功能性练习" },
        new[] { "套题", "真题", "旋律听辨" },
        new[] { "预备级", "一级", "二级", "三级", "四级", "五级", "六级", "七级", "八级", "九级", "十级", "专业一级", "专业二级", "专业三级" },
        new[] { "理论", "趣味乐理" },
    };

    /// <summary>
    /// Builds the canvas with UIManager, its seven pages and the main-menu tabs. The nested Page
    /// function gives every page a PageHelper.
    /// </summary>
    private static GameObject BuildUI()
    {
        var canvas = Go("Canvas_UI");
        canvas.SetActive(false);
        var ui = Add<UIManager>(canvas);
        var root = Go("Panel_UI_PC", canvas.transform);
        ui.m_PC_RootPanel = root;
        GameObject Page(string name)
        {
            var page = Go(name, root.transform);
            Add<PageHelper>(page);
            return page;
        }
        ui.m_PC_Page_Login = Page("Page_PC_Login");
        ui.m_PC_Page_MainMenu = Page("Page_PC_MainMenu");
        ui.m_PC_Page_TrueVideo = Page("Page_PC_TrueVideo");
        ui.m_PC_Page_TrueVideoSub = Page("Page_PC_TrueVideoSub");
        ui.m_PC_Page_SingleTone = Page("Page_PC_SingleTone");
        ui.m_PC_Page_FolderStyle = Page("Page_PC_FolderStyle");
        ui.m_PC_Page_FolderSub = Page("Page_PC_FolderSub");

        // Scroll views, titles and the back button are looked up by these child names.
        Child<ScrollRect>(ui.m_PC_Page_TrueVideo.transform, "Scroll View");
        Child<ScrollRect>(ui.m_PC_Page_TrueVideoSub.transform, "Scroll View");
        Child<Text>(ui.m_PC_Page_TrueVideoSub.transform, "Text_Title");
        Child<Text>(ui.m_PC_Page_TrueVideoSub.transform, "Text_SubTitle");
        Child<Button>(ui.m_PC_Page_TrueVideoSub.transform, "Btn_Back");

        // Main menu: the tabs (LabelType order, then one without a page) and their pages of category buttons.
        ui.m_UIRoot = ui.m_PC_Page_MainMenu;
        // Tabs go under "Labels" and their pages under "LabelPages", both inside the main menu.
        var tabs = Go("Labels", ui.m_UIRoot.transform).transform;
        var pages = Go("LabelPages", ui.m_UIRoot.transform).transform;
        var labelTypes = Enum.GetNames(typeof(LabelType));
        // The bound is inclusive, so one tab is made per LabelType name plus a final "Label_More".
        // Row i of s_Categories belongs to LabelType name i, so the table needs at least as many
        // rows as that enum has names.
        for (int i = 0; i <= labelTypes.Length; i++)
        {
            var tab = Add<LabelHelper>(Go("Label_" + (i < labelTypes.Length ? labelTypes[i] : "More"), tabs));
            tab.m_Btn_Label = Add<Button>(tab.gameObject);
            tab.m_SelectMark = Go("SelectMark", tab.transform);
            // The extra tab gets only its button and select mark, and no page.
            if (i == labelTypes.Length) continue;
            tab.m_HasRelatedPage = true;
            tab.m_MyRelatedPage = Go("Page_" + labelTypes[i], pages);
            foreach (var category in s_Categories[i])
            {
                // A category that already has a button on an earlier page is skipped, so each
                // CategoryName gets exactly one button.
                if (root.GetComponentsInChildren<ContainerBtnHandler>(true).Any(h => h.CategoryName == category)) continue;
                var btn = Add<ContainerBtnHandler>(Go("Btn_" + category, tab.m_MyRelatedPage.transform));
                Add<Button>(btn.gameObject);
                // The label text and CategoryName are both the category string.
                Child<Text>(btn.transform, "Text").text = category;
                btn.CategoryName = category;
            }
        }
        return canvas;
    }

    /// <summary>
    /// Builds the payment panel as its own root; the private fields are set through Set by
    /// reflection.
    /// </summary>
    private static GameObject BuildWeChatPay()
    {
        var go = Go("WeChatUIManager");
        go.SetActive(false);
        Add<WeChatUIManager>(go);
        var panel = Go("Panel_WeChatPay", go.transform);
        // The panel field holds the panel's transform.
        Set(go.GetComponent<WeChatUIManager>(), "m_Panel_WeChatPay", panel.transform);
        foreach (var name in new[] { "Text_Price_Sliver", "Text_DiscountPrice_Sliver", "Text_Price_Golden", "Text_DiscountPrice_Golden" })
            Child<Text>(panel.transform, name);
        Child<Image>(panel.transform, "Image_Strikethrough_Sliver");
        Child<Image>(panel.transform, "Image_Strikethrough_Golden");
        Set(go.GetComponent<WeChatUIManager>(), "m_Btn_PaySilver", Child<Button>(panel.transform, "Btn_PaySilver"));
        Set(go.GetComponent<WeChatUIManager>(), "m_Btn_PayGolden", Child<Button>(panel.transform, "Btn_PayGolden"));
        Set(go.GetComponent<WeChatUIManager>(), "m_Btn_Close", Child<Button>(panel.transform, "Btn_Close"));
        Child<Button>(panel.transform, "Btn_InputDiscountCode");
        // The discount-code panel and its input and buttons start hidden.
        var discount = Hide(Go("Panel_DiscountCode", panel.transform));
        Child<InputField>(discount.transform, "InputField_Discount");
        Child<Button>(discount.transform, "Btn_Confirm");
        Child<Button>(discount.transform, "Btn_Close_Discount");
        return go;
    }

    /// <summary>
    /// Builds the floating function menu: a main button, a hidden menu and a hidden close area,
    /// with listeners added directly.
    /// </summary>
    private static GameObject BuildFunctionCenter()
    {
        var canvas = Go("Canvas_FunctionCenter");
        canvas.SetActive(false);
        var center = Add<FunctionCenter>(canvas);
        Child<Button>(canvas.transform, "Btn_Main").onClick.AddListener(center.BtnEvent_MainBtn_OnClick);
        var menu = Hide(Go("Menu", canvas.transform));
        // These two buttons carry their own scripts instead of listeners added here.
        Add<Button>(Go("Btn_Metronome", menu.transform)).gameObject.AddComponent<MetronomeButton>();
        Add<Button>(Go("Btn_Standard", menu.transform)).gameObject.AddComponent<StandardButton>();
        Child<Button>(menu.transform, "Btn_UserCenter").onClick.AddListener(center.BtnEvent_OpenUserCenter);
        // Kept for LayOutPanels, which wires it to the keyboard panel once that manager exists.
        s_KeyboardButton = Child<Button>(menu.transform, "Btn_Keyboard");
        Hide(Child<Button>(canvas.transform, "Img_CloseArea").gameObject).GetComponent<Button>().onClick.AddListener(center.TriggerEvent_UserCenterPanel_OnClose);
        return canvas;
    }

    /// <summary>
    /// MetronomeController is self-wired and skipped by Fill, so every child here uses the name the
    /// controller looks for.
    /// </summary>
    private static GameObject BuildMetronome()
    {
        var canvas = Go("Canvas_Metronome");
        canvas.SetActive(false);
        var controller = Add<MetronomeController>(canvas);
        // The controller's speed range, 40 to 208 in steps of 1, matches the slider's limits
        // below.
        controller.minSpeed = 40;
        controller.maxSpeed = 208;
        controller.speedDeltaStep = 1;
        var metronome = Hide(Go("Metronome", canvas.transform));
        Add<Button>(metronome).onClick.AddListener(controller.OpenPage);
        metronome.AddComponent<Animator>().SetLoopingClip("isStart", 1, "OnMetreEvent");
        var helper = metronome.AddComponent<MetreHelper>();
        // Loaded through Resources, which reads from Resources.Root.
        helper.sound_1 = Resources.Load<AudioClip>("Metronome/Click_1");
        helper.sound_2 = Resources.Load<AudioClip>("Metronome/Click_2");
        var page = Hide(Go("ConfigPage", canvas.transform)).transform;
        Child<Button>(page, "Background").onClick.AddListener(controller.ClosePage);
        foreach (var name in new[] { "MetrTitle", "Text_Speed", "Text_Min", "Text_Max" }) Child<Text>(page, name);
        var slider = Child<Slider>(page, "SpeedSlider");
        slider.minValue = 40;
        slider.maxValue = 208;
        // The slider's new value is dropped; the handler takes no argument.
        slider.onValueChanged.AddListener(_ => controller.OnSliderValueChanged());
        Child<Button>(page, "Btn_Plus").onClick.AddListener(controller.SpeedUp);
        Child<Button>(page, "Btn_Reduce").onClick.AddListener(controller.SpeedLow);
        Child<Button>(page, "Btn_Start").onClick.AddListener(controller.StartMetronome);
        // Pause starts hidden, next to the visible Start button.
        Hide(Child<Button>(page, "Btn_Pause").gameObject).GetComponent<Button>().onClick.AddListener(controller.StopMetronome);
        // Makes four buttons, Btn_1 to Btn_4, each with its helper, a Text and a selection mark.
        for (int i = 1; i <= 4; i++)
        {
            var btn = Child<Button>(page, "Btn_" + i);
            btn.gameObject.AddComponent<MetrBtnHelper>();
            Child<Text>(btn.transform, "Text");
            Child<Image>(btn.transform, "Image_SelectedMark");
        }
        return canvas;
    }

    /// <summary>
    /// Builds a hidden play button whose own StandardAudioButton handles the click.
    /// </summary>
    private static GameObject BuildStandard()
    {
        var canvas = Go("Canvas_Standard");
        canvas.SetActive(false);
        var btn = Hide(Child<Button>(canvas.transform, "Btn_PlayStandard").gameObject);
        // The listener is bound to the component created in the same expression.
        btn.GetComponent<Button>().onClick.AddListener(btn.AddComponent<StandardAudioButton>().OnClick);
        // playOnAwake is off, so nothing plays when the root is activated.
        Add<AudioSource>(Go("AudioSource", btn.transform)).playOnAwake = false;
        return canvas;
    }

    /// <summary>Panels whose texts and buttons belong inside them, their wiring, and the values the inspector would hold.</summary>
    private static void LayOutPanels(List<GameObject> roots)
    {
        // Looks only at each root's own object, not its children; First throws when no root has T.
        T Get<T>() where T : Component => roots.Select(r => r.GetComponent<T>()).First(c => c != null);
        var piano = Get<PianoKeyboardUIManager>();
        // White and black key sizes, which the keyboard script reads.
        piano.m_Size_WhiteKey = new Vector2(60, 240);
        piano.m_Size_BlackKey = new Vector2(40, 150);
        piano.m_Panel_Keyboard = Hide(Go("Panel_Keyboard", piano.transform));
        piano.m_KeyParent_All = (RectTransform)Go("Keys", piano.m_Panel_Keyboard.transform).transform;
        piano.m_KeyParent_White = (RectTransform)Go("WhiteKeys", piano.m_KeyParent_All).transform;
        // White keys are laid out by a grid; black keys have no layout group.
        piano.m_KeyParent_White.gameObject.AddComponent<GridLayoutGroup>();
        piano.m_KeyParent_Black = (RectTransform)Go("BlackKeys", piano.m_KeyParent_All).transform;
        piano.m_Btn_ShowKeyName = Child<Button>(piano.m_Panel_Keyboard.transform, "Btn_ShowKeyName");
        piano.m_Btn_ShowKeyName.onClick.AddListener(piano.BtnEvent_ToggleKeyNames);
        Child<Button>(piano.m_Panel_Keyboard.transform, "Btn_Close").onClick.AddListener(piano.BtnEvent_CloseKeyboardPanel);
        // s_KeyboardButton was set by BuildFunctionCenter earlier in Build.
        s_KeyboardButton.onClick.AddListener(piano.BtnEvent_OpenKeyboardPanel);
        // Key templates live under the inactive prefab root.
        piano.m_WhiteKey_Prefab = Key("WhiteKey", "Text_WhiteKey");
        piano.m_BlackKey_Prefab = Key("BlackKey", "Text_BlackKey");
        var notice = Get<NoticeManager>();
        // Four notice panels, each holding its own texts and buttons.
        Group(notice, "m_Panel_Type1", "m_Text_Notice_Type1", "m_Text_OneBtn", "m_Btn_Confirm_OneBtn");
        Group(notice, "m_Panel_Type2", "m_Text_Notice_Type2");
        Group(notice, "m_Panel_Type3", "m_Text_Notice_Type3", "m_Text_BtnConfirm", "m_Text_BtnCancel", "m_Btn_Confirm_TwoBtn", "m_Btn_Cancel_TwoBtn");
        Group(notice, "m_Panel_Type4", "m_Text_Notice_Type4", "m_Text_CountDown_Type4");
        var ui = Get<UIManager>();
        // Both handlers lay out the same field names inside their own content panel.
        Group(Get<PrivacyPolicyHandler>(), "m_Panel_Content", "m_Text_PolicyContent", "m_ScrollRect_Content", "m_Btn_Agree", "m_Btn_Disagree");
        Group(Get<UserAgreementHandler>(), "m_Panel_Content", "m_Text_AgreementContent", "m_ScrollRect_Content", "m_Btn_Agree", "m_Btn_Disagree");

        // The payment panel the app opens is the WeChat panel.
        ui.m_Panel_WXPay = Hide(Get<WeChatUIManager>().transform.Find("Panel_WeChatPay").gameObject);

        // Login page and the register / change-password panel, with the handlers the inspector wires.
        var register = Get<RegisterManager>();
        // The login fields become children of the login page instead of the UIManager's object.
        Into(ui, ui.m_PC_Page_Login, "m_InputField_PC_UserName", "m_InputField_PC_UserPassword", "m_Toggle_PC_RememberPassword", "m_Btn_Register", "m_Btn_ChangePassword");
        Child<Button>(ui.m_PC_Page_Login.transform, "Btn_Login").onClick.AddListener(ui.BtnEvent_Login);
        // These two buttons open panels owned by RegisterManager, not UIManager.
        ui.m_Btn_Register.onClick.AddListener(register.BtnEvent_OpenRegisterPanel);
        ui.m_Btn_ChangePassword.onClick.AddListener(register.BtnEvent_OpenChangePasswordPanel);
        ui.m_Toggle_PC_RememberPassword.onValueChanged.AddListener(_ => ui.OnRememberPasswordToggleChanged());
        ui.m_InputField_PC_UserPassword.onValueChanged.AddListener(_ => ui.OnPasswordValueChanged());
        // Every register field becomes a child of the register root panel.
        Group(register, "m_Panel_RegisterRoot", "m_Text_Title", "m_Text_SubmitBtn", "m_IF_Register_Phone", "m_Text_Register_VerifyResult",
            "m_IF_Register_Password", "m_Text_Register_PasswordVerifyResult", "m_IF_Register_PasswordRepeat", "m_Text_Register_PasswordRepeatVerifyResult",
            "m_IF_Register_VerifyCode", "m_Btn_Register_VerifyCode", "m_Btn_Register_Register", "m_Btn_Register_Close");
        Child<Text>(register.m_Btn_Register_VerifyCode.transform, "Text").text = "获取验证码";
        // Both buttons start non-interactable.
        register.m_Btn_Register_VerifyCode.interactable = register.m_Btn_Register_Register.interactable = false;
        // Each field is wired for both value changes and end of editing; the verify-code field is
        // wired only for value changes.
        register.m_IF_Register_Phone.onValueChanged.AddListener(_ => register.EditEvent_Register_PhoneNumber());
        register.m_IF_Register_Phone.onEndEdit.AddListener(_ => register.EndEditEvent_Register_PhoneNumber());
        register.m_IF_Register_Password.onValueChanged.AddListener(_ => register.EditEvent_Register_Password());
        register.m_IF_Register_Password.onEndEdit.AddListener(_ => register.EndEditEvent_Register_Password());
        register.m_IF_Register_PasswordRepeat.onValueChanged.AddListener(_ => register.EditEvent_Register_PasswordRepeat());
        register.m_IF_Register_PasswordRepeat.onEndEdit.AddListener(_ => register.EndEditEvent_Register_PasswordRepeat());
        register.m_IF_Register_VerifyCode.onValueChanged.AddListener(_ => register.EditEvent_Register_VerifyCode());
        register.m_Btn_Register_VerifyCode.onClick.AddListener(register.BtnEvent_Register_GetVerifyCode);
        register.m_Btn_Register_Register.onClick.AddListener(register.BtnEvent_Register_Submit);
        register.m_Btn_Register_Close.onClick.AddListener(register.BtnEvent_Register_Close);

        // Pages: their titles and lists.
        Into(ui, ui.m_PC_Page_TrueVideo, "m_Text_TrueVideoTitle", "m_Text_TrueVideoSubTitle");
        // Each page gets the title fields that the code fills when the page opens.
        Into(ui, ui.m_PC_Page_SingleTone, "m_Text_Title", "m_Text_SubTitle");
        Into(ui, ui.m_PC_Page_FolderStyle, "m_Text_Title_Folder", "m_Text_SubTitle_Folder");
        Into(ui, ui.m_PC_Page_FolderSub, "m_Text_Title_FolderSub", "m_Text_SubTitle_FolderSub");
        Into(ui, ui.m_PC_Page_MainMenu, "m_ScrollRect_MainBtnContainer");
        // Drawers are placed in the single-tone page's scroll view with these sizes and spacings.
        var drawers = Get<DrawerManager>();
        drawers.m_DrawersParent = Child<ScrollRect>(ui.m_PC_Page_SingleTone.transform, "Scroll View");
        drawers.m_DrawerSize = new Vector2(800, 80);
        drawers.m_DrawerVerticalSpacing = 10;
        drawers.m_DrawerChildSize = new Vector2(760, 60);
        drawers.m_DrawerChildVerticalSpacing = 5;
        // Lesson rows: the score-view button starts hidden; the loaders that offer it show it.
        FillPrefab(drawers, "m_DrawerChildPrefab").GetComponent<DrawerChild>().m_Btn_ListenAndSingWithDynamicNote.gameObject.SetActive(false);
        // Folders and their sub-items each go in their own page's scroll view.
        var folders = Get<FolderManager>();
        folders.m_FolderParent = Child<ScrollRect>(ui.m_PC_Page_FolderStyle.transform, "Scroll View");
        folders.m_FolderSubParent = Child<ScrollRect>(ui.m_PC_Page_FolderSub.transform, "Scroll View");
        // Every one of these pages gets a back button that returns to the main menu.
        foreach (var page in new[] { ui.m_PC_Page_SingleTone, ui.m_PC_Page_FolderStyle, ui.m_PC_Page_FolderSub, ui.m_PC_Page_TrueVideo })
            Child<Button>(page.transform, "Btn_Back").onClick.AddListener(ui.BtnEvent_OpenPage_MainMenu);

        // Picture panels.
        Group(ui, "m_Panel_AnswerPicture", "m_Image_AnswerPicture", "m_Btn_AnswerPictureQuit");
        // Only the quit button of the answer-picture panel is wired here.
        ui.m_Btn_AnswerPictureQuit.onClick.AddListener(ui.BtnEvent_CloseAnswerPicturePanel);
        var multi = Group(ui, "m_Panel_MultiPicture", "m_Text_PicturePanelTitle", "m_Image_MultiPicture", "m_LabelBtnParent", "m_PictureBackground", "m_ScrollRect_MultiPic");
        // The page-turn controls are built as their own panel field and then moved inside the
        // multi-picture panel.
        Group(ui, "m_Panel_PictureBrowerControl", "m_Text_PicturePageNum", "m_Btn_PageTurnLeft", "m_Btn_PageTurnRight").transform.SetParent(multi.transform);
        ui.m_Btn_PageTurnLeft.onClick.AddListener(ui.BtnEvent_PageLeft);
        ui.m_Btn_PageTurnRight.onClick.AddListener(ui.BtnEvent_PageRight);
        Child<Button>(multi.transform, "Btn_Close").onClick.AddListener(ui.BtnEvent_CloseMultiPicturePanel);
        ((RectTransform)FillPrefab(ui, "m_Img_MultiPicPrefab").transform).sizeDelta = new Vector2(320, 240);

        // Players: controls inside their menu, wired to their handlers; the audio player shows a spectrum.
        var video = Get<VideoManager>();
        // Both players share the same field names, so one loop lays out their menus.
        var audio = Get<AudioManager>();
        foreach (var player in new MonoBehaviour[] { video, audio })
        {
            // The menu field is filled first so its controls can be placed inside it, and it
            // starts hidden.
            FillField(player, Field(player, "m_MainMenu"), null, 0);
            var menu = Hide(((RectTransform)Field(player, "m_MainMenu").GetValue(player)).gameObject);
            Into(player, menu, "m_BtnPlay", "m_BtnPause", "m_BtnStop", "m_BtnMute", "m_BtnUnmute", "m_BtnRecord", "m_BtnRecordPlayback", "m_BtnRecordPlayStop",
                "m_SliderPlayProgress", "m_TextSpeed", "m_TextCurPlayTime", "m_TextTotalPlayTime", "m_Text_CurPlayingMediaName");
            bool isVideo = player == video;
            // Wire adds persistent listeners by method name, the way the inspector stores them.
            Wire(player, "m_BtnPlay", isVideo ? "BtnEvent_PlayVideo" : "BtnEvent_PlayAudio");
            Wire(player, "m_BtnPause", isVideo ? "BtnEvent_PauseVideo" : "BtnEvent_PauseAudio");
            Wire(player, "m_BtnStop", "BtnEvent_StopVideo");
            Wire(player, "m_BtnMute", "BtnEvent_Mute");
            Wire(player, "m_BtnUnmute", "BtnEvent_Unmute");
            Wire(player, "m_BtnRecord", "BtnEvent_Record");
            Wire(player, "m_BtnRecordPlayback", "BtnEvent_RecordPlayback");
            Wire(player, "m_BtnRecordPlayStop", "BtnEvent_RecordPlaybackStop");
            Child<Button>(menu.transform, "Btn_Speed").onClick.AddPersistentListener(player, "BtnEvent_ChangeSpeed");
            Child<Button>(menu.transform, "Btn_Close").onClick.AddPersistentListener(player, isVideo ? "BtnEvent_CloseVideo" : "BtnEvent_CloseAudio");
        }
        // The loading circle sits in the video menu and spins through a ring image.
        Into(video, video.m_MainMenu.gameObject, "m_LoadingCircle");
        var ring = video.m_LoadingCircle.AddComponent<LoadingRingAnim>();
        ring.m_LoadingRing = Child<Image>(video.m_LoadingCircle.transform, "Ring");
        // The audio source is filled before the spectrum copies the reference.
        FillField(audio, Field(audio, "m_AudioSource"), null, 0);
        var spectrum = Go("Spectrum", audio.m_MainMenu).AddComponent<SpectrumDisplayHelper>();
        spectrum.m_AudioSource = audio.m_AudioSource;
        // 32 display units across a 640 by 100 area.
        spectrum.m_DisplayUnitCount = 32;
        spectrum.m_GroupParent = (RectTransform)Go("Bars", spectrum.transform).transform;
        spectrum.m_GroupParent.sizeDelta = new Vector2(640, 100);
        FillField(spectrum, Field(spectrum, "m_DisplayUnitPrefab"), null, 0);

        // Listen-and-sing drill panel.
        var drill = Get<ListenAndSing>();
        // The drill panel starts hidden; inside it, Stop, Start Sing and the score title also
        // start hidden.
        Group(drill, "m_ListenAndSingPanel", "m_Btn_PlayStandard", "m_Btn_Stop", "m_Btn_StartSing", "m_Btn_Close", "m_Text_ScoreTitle", "m_Text_Score", "m_Text_Notice");
        drill.m_ListenAndSingPanel.gameObject.SetActive(false);
        foreach (var hidden in new Component[] { drill.m_Btn_Stop, drill.m_Btn_StartSing, drill.m_Text_ScoreTitle }) hidden.gameObject.SetActive(false);

        // Score view: the panel, its prefabs (parts hidden until a note or measure shows them) and sizes.
        var notes = Get<DynamicNoteUIManager>();
        // The score view gets its own Canvas, which UIManager also holds.
        ui.m_Canvas_DynamicNote = Add<Canvas>(notes.gameObject);
        var root = Group(notes, "m_Panel_DynamicNoteRoot", "m_Text_MainTitle", "m_ScrollRect_Notes", "m_Btn_Play", "m_Btn_Pause", "m_Btn_StopPlay", "m_Btn_Sing",
            "m_Btn_StopSinging", "m_Btn_Mute", "m_Btn_Unmute", "m_Btn_Quit", "m_Slider_PlayProgress", "m_Text_CurPlayTime", "m_Text_PlayWholeTime", "m_Panel_Figures");
        // The notes area is 1200 by 400; the notes and the timeline go inside it.
        notes.m_ScrollRect_Notes.sizeDelta = new Vector2(1200, 400);
        Into(notes, notes.m_ScrollRect_Notes.gameObject, "m_NotesParent");
        Into(notes, notes.m_NotesParent.gameObject, "m_PlayTimeLine");
        foreach (var (field, handler) in new[] { ("m_Btn_Play", "BtnEvent_Play"), ("m_Btn_Pause", "BtnEvent_Pause"), ("m_Btn_StopPlay", "BtnEvent_StopPlay"),
            ("m_Btn_Sing", "BtnEvent_Sing"), ("m_Btn_StopSinging", "BtnEvent_StopSing"), ("m_Btn_Mute", "BtnEvent_Mute"), ("m_Btn_Unmute", "BtnEvent_Unmute"), ("m_Btn_Quit", "BtnEvent_Quit") })
            Wire(notes, field, handler);
        notes.m_Btn_Unmute.gameObject.SetActive(false);
        // The measure prefab is sized, then all its public GameObject parts except the end line
        // start hidden.
        var measure = FillPrefab(notes, "m_MeasurePrefab").GetComponent<MeasureHelper>();
        ((RectTransform)measure.transform).sizeDelta = new Vector2(400, 120);
        ((RectTransform)measure.m_NotesParent).sizeDelta = new Vector2(360, 90);
        foreach (var f in typeof(MeasureHelper).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name != "m_Obj_MeasureEndLine"))
            ((GameObject)f.GetValue(measure)).SetActive(false);
        // The note prefab's public GameObject parts start hidden, except fields named as prefabs,
        // and so does its tuplet helper.
        var note = FillPrefab(notes, "m_NotePrefab").GetComponent<NoteHelper>();
        foreach (var f in typeof(NoteHelper).GetFields().Where(f => f.FieldType == typeof(GameObject) && !f.Name.Contains("Prefab")))
            ((GameObject)f.GetValue(note)).SetActive(false);
        note.m_TupletHelper.gameObject.SetActive(false);

        // Update notice.
        Group(Get<UpdateManager>(), "m_Panel_UpdateNotice", "m_Text_UpdateNotice", "m_Text_UpdateLog", "m_Slider_DownloadProgress", "m_Btn_Download", "m_Btn_Install");
        // The close button hides the update panel; the lambda looks the manager up again on each
        // click.
        Child<Button>(Get<UpdateManager>().m_Panel_UpdateNotice.transform, "Btn_Close").onClick.AddListener(() => Get<UpdateManager>().m_Panel_UpdateNotice.SetActive(false));

        // User centre: everything inside its container; each calendar cell is a button.
        var user = Get<UserCenter>();
        // Everything in the user centre goes inside its container, which starts hidden.
        Group(user, "m_ContainerRoot", "m_Text_Account", "m_Text_LearnedTimeToday", "m_Text_LearnedCount", "m_Text_SignInCount", "m_TaskListen",
            "m_TaskSing", "m_TaskExam", "m_Calendar", "m_UpdateVIP", "m_Btn_VIP_Silver", "m_Btn_VIP_Golden", "m_Text_VIP_ExpireDate");
        Child<Button>(user.m_ContainerRoot.transform, "Btn_Close").onClick.AddListener(user.BtnEvent_Close);
        // The calendar's cell prefab becomes a button wired persistently to its own click handler,
        // so each copied cell calls its own instance.
        var cell = user.m_Calendar.m_DateHelperPrefab;
        Add<Button>(cell.gameObject).onClick.AddPersistentListener(cell, nameof(DateHelper.TriggerEvent_OnClick));
        Child<Button>(user.m_Calendar.transform, "Btn_PreviousMonth").onClick.AddListener(user.m_Calendar.BtnEvent_PreviousMonth);
        Child<Button>(user.m_Calendar.transform, "Btn_NextMonth").onClick.AddListener(user.m_Calendar.BtnEvent_NextMonth);
    }

    /// <summary>
    /// Builds a key template under the prefab root with a Button, a label Text and a
    /// PianoKeyboardHelper, and returns the helper.
    /// </summary>
    private static PianoKeyboardHelper Key(string name, string label)
    {
        var key = Go(name, s_Prefabs.transform);
        Add<Button>(key);
        Child<Text>(key.transform, label);
        return key.AddComponent<PianoKeyboardHelper>();
    }

    /// <summary>
    /// Makes two templates under the inactive prefab root and registers each under the path that
    /// loading code asks for.
    /// </summary>
    private static void RegisterPrefabs()
    {
        var folder = Go("TrueVideoFolder", s_Prefabs.transform);
        Add<Button>(folder);
        Child<Text>(folder.transform, "Text");
        folder.AddComponent<VideoFolderHandler>();
        Resources.RegisterPrefab("Prefabs/TrueVideoFolder", folder);

        var container = Go("VideoContainer", s_Prefabs.transform);
        Add<Button>(container);
        Child<Text>(container.transform, "Text_Title");
        Child<Image>(container.transform, "Image_Cover");
        container.AddComponent<VideoContainerHandler>();
        Resources.RegisterPrefab("Prefabs/VideoContainer", container);
    }
}
