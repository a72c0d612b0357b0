/*
 * Runs the screen flow of the desktop UI: it shows the login page, signs in, and switches between
 * the main menu, video, drawer list and folder pages. Each category button first asks its
 * ContainerBtnHandler whether the category is locked. A locked category opens the payment panel;
 * otherwise the button reads that category's records from DataManager's static dictionaries and
 * turns them into UI through DrawerManager, FolderManager, VideoFolderHandler or
 * VideoContainerManager. Start must run InitLabels, InitContainerBtns and InitPages before any
 * button handler, because the handlers search the lists those methods fill. The class also pages
 * through a horizontal strip of pictures by animating the ScrollRect content to whole-image
 * offsets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; the static helpers in this class go through it to reach scene
    /// objects, so none of them can run before Awake.
    /// </summary>
    public static UIManager instance;

    public GameObject m_UIRoot;
    public GameObject m_Panel_AnswerPicture;
    public GameObject m_Panel_MultiPicture;
    /// <summary>
    /// Template for tab buttons; nothing in this class instantiates it.
    /// </summary>
    public LabelBtnHelper m_Btn_LabelBtnPrefab;
    public Transform m_LabelBtnParent;
    public Image m_Image_AnswerPicture;
    public Image m_Image_MultiPicture;

    /// <summary>
    /// Replaced in InitLabels by every LabelHelper under m_UIRoot, inactive ones included. Each
    /// entry's list index becomes its m_ID and is the value that CurSelectedLabel is compared with.
    /// </summary>
    public List<LabelHelper> m_MainMenuLabelList = new List<LabelHelper>();

    public Button m_Btn_AnswerPictureQuit;

    /// <summary>
    /// Filled in InitPages. OpenPage shows or hides only the pages held here, so a page missing
    /// from this list is never hidden when another opens.
    /// </summary>
    public List<PageHelper> m_PageList = new List<PageHelper>();

    public List<Image> m_MultiPicComList = new List<Image>();

    [Header("Need Assignment UI Panels PC")]

    private LabelType _CurSelectedLabel;

    // Login Page
    public InputField m_InputField_PC_UserName;
    public InputField m_InputField_PC_UserPassword;

    public Toggle m_Toggle_PC_RememberPassword;
    public Button m_Btn_Register;
    public Button m_Btn_ChangePassword;

    // Root Page
    public GameObject m_PC_RootPanel;
    // Second Level Pages
    public GameObject m_PC_Page_Login;
    public GameObject m_PC_Page_MainMenu;
    public GameObject m_PC_Page_TrueVideo;
    public GameObject m_PC_Page_TrueVideoSub;
    public GameObject m_PC_Page_SingleTone;
    public GameObject m_PC_Page_FolderStyle;
    public GameObject m_PC_Page_FolderSub;

    // Texts
    public Text m_Text_TrueVideoTitle;
    public Text m_Text_TrueVideoSubTitle;
    public Text m_Text_Title;
    public Text m_Text_SubTitle;
    public Text m_Text_Title_Folder;
    public Text m_Text_SubTitle_Folder;
    public Text m_Text_Title_FolderSub;
    public Text m_Text_SubTitle_FolderSub;
    public Text m_Text_Version;

    // Containers
    public ScrollRect m_ScrollRect_MainBtnContainer;

    // Images of container buttons
    public static List<ContainerBtnHandler> s_ContainerBtnList = new List<ContainerBtnHandler>();


    /// <summary>
    /// Folder widgets made for the video category pages. ClearTrueVideoFolders destroys them and
    /// empties the list before each rebuild.
    /// </summary>
    public static List<VideoFolderHandler> s_VideoFolderHandlerList = new List<VideoFolderHandler>();


    // Multi Picture
    public Text m_Text_PicturePanelTitle;
    public GameObject m_Panel_PictureBrowerControl;
    public GameObject m_PictureBackground;
    public Text m_Text_PicturePageNum;
    public ScrollRect m_ScrollRect_MultiPic;
    public Image m_Img_MultiPicPrefab;

    /// <summary>
    /// Number of pictures in the strip. The page buttons and drag handlers will not target an index
    /// at or beyond this count.
    /// </summary>
    public int m_TotalPageNum;
    /// <summary>
    /// Recomputed before every page turn as the whole number of image widths in m_CurPosX, so it
    /// truncates toward the lower page.
    /// </summary>
    public int m_CurPageNum;
    /// <summary>
    /// Horizontal offset in pixels where the content currently rests. ITurnPage updates it only on
    /// its last step, so it stays constant while an animation runs.
    /// </summary>
    public float m_CurPosX;
    /// <summary>
    /// Offset the next animation moves to. The page handlers only ever set it to a whole multiple
    /// of the image width.
    /// </summary>
    public float m_TargetPosX;

    public Button m_Btn_PageTurnLeft;
    public Button m_Btn_PageTurnRight;

    /// <summary>
    /// Pointer position captured when a drag starts. TriggerEvent_MultiPicEndDrag compares against
    /// it to decide the swipe direction.
    /// </summary>
    public Vector3 m_BeginDragPointerPos;

    public Canvas m_Canvas_DynamicNote;

    public GameObject m_Panel_WXPay;

    [Header("Parameters")]
    public string m_ForbidSymbol;


    /// <summary>
    /// Selected main menu tab. Setting it marks the tab whose list index matches and shows that
    /// tab's related page. Every other tab's mark and page are hidden.
    /// </summary>
    public LabelType CurSelectedLabel
    {
        get
        {
            return _CurSelectedLabel;
        }

        set
        {
            // Returns the main button strip to its left edge whenever the tab changes, so a new
            // tab never opens partway scrolled.
            m_ScrollRect_MainBtnContainer.horizontalNormalizedPosition = 0;
            // The value is cast to int and clamped to 0..Count before it is stored. For example,
            // with 4 labels, a value of 7 is stored as 4 and a value of -1 as 0.
            _CurSelectedLabel = (LabelType)Mathf.Clamp((int)value, 0, m_MainMenuLabelList.Count);
            for (int i = 0; i < m_MainMenuLabelList.Count; i++)
            {
                // The selection mark is switched on only for the label whose index equals the
                // stored value; all others are switched off in the same pass.
                m_MainMenuLabelList[i].m_SelectMark.SetActive((int)_CurSelectedLabel == i);
                // A label may have no related page; in that case only its mark is toggled.
                if (m_MainMenuLabelList[i].m_MyRelatedPage != null)
                    m_MainMenuLabelList[i].m_MyRelatedPage.SetActive((int)_CurSelectedLabel == i);
            }
        }
    }

    /// <summary>
    /// Enforces a single UIManager. The first instance registers itself, and later copies destroy
    /// their whole GameObject before any setup runs.
    /// </summary>
    private void Awake()
    {
        if (instance != null)   // 单例
        {
            // Returns right after Destroy so the duplicate never overwrites instance or touches
            // the version text.
            Destroy(this.gameObject);
            return;
        }
        instance = this;

        // Shows the application version from the player settings.
        m_Text_Version.text = Application.version;
    }


    /// <summary>
    /// Fills the label, container button and page lists, in that order, and then shows the login
    /// page through InitPages. Only after that does it restore the saved account name.
    /// </summary>
    private void Start()
    {
        InitLabels();
        InitContainerBtns();
        InitPages();

        // Prefills the user name with the account that MainManager saved after the last successful
        // login.
        string account = MainManager.GetSavedUserAccount();
        m_InputField_PC_UserName.text = account;

        // When no account has been saved yet, the privacy policy is shown before the first
        // sign-in.
        if (string.IsNullOrEmpty(account))
        {
            PrivacyPolicyHandler.ShowPolicy();
        }
    }


    private void Update()
    {
        // Polls the keyboard every frame so Enter can submit the login form.
        KeyboardInput();
    }


    # region PageOperation

    /// <summary>
    /// Shows the one page in m_PageList whose GameObject name equals the argument's name and hides
    /// all the others. If no name matches, every listed page ends up hidden.
    /// </summary>
    public static void OpenPage(GameObject _pageObj)
    {
        foreach (var page in instance.m_PageList)
        {
            // Pages are matched by name rather than by reference. Two pages with the same name
            // would both be shown.
            if (page.name == _pageObj.name)
            {
                page.gameObject.SetActive(true);
                continue;
            }
            page.gameObject.SetActive(false);
        }
    }

    #endregion


    #region UIEvents

    /// <summary>
    /// Signs in through three requests in a row, each started from the previous one's success
    /// callback: login, then VIP data, then account data for the typed user name.
    /// </summary>
    public void BtnEvent_Login()
    {
        // Clears the logged-in flag before the requests start, so nothing reads a stale session
        // while they run.
        LoginManager.instance.IsLogined = false;

        NoticeManager.Show("正在连接服务器...", NoticeType.Type_2);
        // Each next step is started only from inside the previous step's callback. That keeps the
        // order fixed, and a step whose callback never fires stops the chain there.
        LoginManager.SendLoginRequest(() =>
        {
            LoginManager.SendGetVIPDataRequest(() =>
            {
                NoticeManager.Show("获取用户数据", NoticeType.Type_2);
                LoginManager.SendGetAccountDataRequest(instance.m_InputField_PC_UserName.text, () =>
                {
                    // Only after all three steps succeed are the main menu shown, the typed
                    // account saved for the next Start and the progress notice closed.
                    OpenPage(instance.m_PC_Page_MainMenu);
                    MainManager.SaveUserAccount(instance.m_InputField_PC_UserName.text);
                    NoticeManager.Close();
                });
            });
        });
    }


    /// <summary>
    /// Returns to the login page and clears the logged-in flag. It also switches off the metre and
    /// standard menu buttons that FunctionCenter controls.
    /// </summary>
    public void BtnEvent_OpenPage_Login()
    {
        OpenPage(m_PC_Page_Login);
        LoginManager.instance.IsLogined = false;

        FunctionCenter.SetMetreMenuBtnState(false);
        FunctionCenter.SetStandardMenuBtnState(false);
    }


    /// <summary>
    /// Stops any drawer loading that is still in progress, then activates the main menu directly.
    /// It does not go through OpenPage, so the other pages keep their current active state.
    /// </summary>
    public void BtnEvent_OpenPage_MainMenu()
    {
        DrawerManager.StopLoadCoroutine();

        instance.m_PC_Page_MainMenu.SetActive(true);
    }


    public void BtnEvent_OpenPage_FolderStyle()
    {
        OpenPage(m_PC_Page_FolderStyle);
    }


    /// <summary>
    /// Asks for confirmation first. Only the confirm button's callback returns to the login page;
    /// the second callback is null, so cancelling just closes the notice.
    /// </summary>
    public void BtnEvent_BackToLogin()
    {
        NoticeManager.Show("是否返回登录界面？", NoticeType.Type_3, () =>
        {
            BtnEvent_OpenPage_Login();
        }, null, 0, "确定", "取消");
    }


    /// <summary>
    /// Every gated category button below follows the same shape. If the category's container button
    /// reports IsLocked, the payment panel opens. Otherwise a loading notice appears, and the build
    /// runs 0.5 s later through LoginManager.ExecuteDelay: set the titles, build the content, open
    /// the page, close the notice.
    /// </summary>
    public void BtnEvent_OpenPage_Manual()
    {
        // The name passed here must equal a ContainerBtnHandler's CategoryName exactly, because
        // IsLocked is read straight from the search result.
        if (GetContainerBtnHandler("顺风耳使用攻略").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            // Defers the build by half a second, so the loading notice is already on screen while
            // the content is built in one go.
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_TrueVideoTitle.text = "顺风耳使用攻略";
                m_Text_TrueVideoSubTitle.text = "";
                InitVideoFolder_TrueVideo(TypeName.YueLiXueLeYuan);
                OpenPage(m_PC_Page_TrueVideo);
                NoticeManager.Close();
            });
        }
    }

    /// <summary>
    /// Gated entry to a video category. It builds video folders for its TypeName and opens the true
    /// video page.
    /// </summary>
    public void BtnEvent_OpenPage_YueLiXueLeYuan()
    {
        if (GetContainerBtnHandler("乐理学乐园").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_TrueVideoTitle.text = "乐理学乐园";
                m_Text_TrueVideoSubTitle.text = "";
                InitVideoFolder_TrueVideo(TypeName.YueLiXueLeYuan);
                OpenPage(m_PC_Page_TrueVideo);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Same flow as the other video categories, keyed to its own category name and TypeName.
    /// </summary>
    public void BtnEvent_OpenPage_YiQiChangQiLai()
    {
        if (GetContainerBtnHandler("一起唱起来").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_TrueVideoTitle.text = "一起唱起来";
                m_Text_TrueVideoSubTitle.text = "";
                InitVideoFolder_TrueVideo(TypeName.YiQiChangQiLai);
                OpenPage(m_PC_Page_TrueVideo);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Same flow as the other video categories, keyed to its own category name and TypeName.
    /// </summary>
    public void BtnEvent_OpenPage_YinYueHuiKeTing()
    {
        if (GetContainerBtnHandler("音乐会客厅").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_TrueVideoTitle.text = "音乐会客厅";
                m_Text_TrueVideoSubTitle.text = "";
                InitVideoFolder_TrueVideo(TypeName.YinYueHuiKeTing);
                OpenPage(m_PC_Page_TrueVideo);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Opens the single tone page at once and fills it asynchronously, without the delayed notice
    /// the video categories use.
    /// </summary>
    public void BtnEvent_OpenPage_AccompanimentMusic()
    {
        if (GetContainerBtnHandler("艺考声乐伴奏音频").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            OpenPage(m_PC_Page_SingleTone);
            // The first callback receives the running item count and puts it in the title, for
            // example "[已加载 12 项]" after 12 items. The second callback runs when loading finishes
            // and sets the plain title.
            DrawerManager.InitDrawersAsync_TrueVideo(TypeName.YiKaoShengYueBanZou, (initedCount) =>
               {
                   m_Text_Title.text = "艺考声乐伴奏音频[已加载 " + initedCount + " 项]";
                   m_Text_SubTitle.text = "";
               }, () =>
               {
                   m_Text_Title.text = "艺考声乐伴奏音频";
                   m_Text_SubTitle.text = "";
               });
        }
    }


    // Listen
    #region Listen
    public void BtnEvent_OpenPage_SingleTone()
    {
        // Listening categories open the shared single tone page first and then fill it
        // asynchronously through DrawerManager.InitDrawersAsync_Listen. Each one differs only in
        // its category name, TypeName and subtitle.
        if (GetContainerBtnHandler("单音").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            OpenPage(m_PC_Page_SingleTone);
            // The title is rewritten on every progress step, so it keeps counting up until the
            // completion callback replaces it.
            DrawerManager.InitDrawersAsync_Listen(TypeName.SingleTone, (initedCount) =>
            {
                m_Text_Title.text = "单音[已加载 " + initedCount + " 项]";
                m_Text_SubTitle.text = "";
            }, () =>
            {
                m_Text_Title.text = "单音";
                m_Text_SubTitle.text = "";
            });
        }
    }

    /// <summary>
    /// Listening category with the same progress and completion title pattern as the single tone
    /// listening entry.
    /// </summary>
    public void BtnEvent_OpenPage_Interval()
    {
        if (GetContainerBtnHandler("音程").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            OpenPage(m_PC_Page_SingleTone);
            DrawerManager.InitDrawersAsync_Listen(TypeName.Interval, (initedCount) =>
            {
                m_Text_Title.text = "音程[已加载 " + initedCount + " 项]";
                m_Text_SubTitle.text = "";
            }, () =>
            {
                m_Text_Title.text = "音程";
                m_Text_SubTitle.text = "";
            });
        }
    }


    /// <summary>
    /// Listening category with the same progress and completion title pattern as the single tone
    /// listening entry.
    /// </summary>
    public void BtnEvent_OpenPage_Chord()
    {
        if (GetContainerBtnHandler("和弦").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            OpenPage(m_PC_Page_SingleTone);
            DrawerManager.InitDrawersAsync_Listen(TypeName.Chord, (initedCount) =>
            {
                m_Text_Title.text = "和弦[已加载 " + initedCount + " 项]";
                m_Text_SubTitle.text = "";
            }, () =>
            {
                m_Text_Title.text = "和弦";
                m_Text_SubTitle.text = "";
            });
        }
    }


    /// <summary>
    /// Listening category whose subtitle carries a fixed note. Both callbacks set that note, so it
    /// stays in place once loading completes.
    /// </summary>
    public void BtnEvent_OpenPage_Beat()
    {
        if (GetContainerBtnHandler("节奏").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            OpenPage(m_PC_Page_SingleTone);
            DrawerManager.InitDrawersAsync_Listen(TypeName.Beat, (initedCount) =>
            {
                m_Text_Title.text = "节奏[已加载 " + initedCount + " 项]";
                // The subtitle is set identically in the progress and completion callbacks, so it
                // never flickers away while loading.
                m_Text_SubTitle.text = "<所有本章节为整曲，只在第一首显示谱号，如默写在每条前加拍号>";
            }, () =>
            {
                m_Text_Title.text = "节奏";
                m_Text_SubTitle.text = "<所有本章节为整曲，只在第一首显示谱号，如默写在每条前加拍号>";
            });
        }
    }


    /// <summary>
    /// Listening category with the same fixed subtitle note in both callbacks as the beat entry.
    /// </summary>
    public void BtnEvent_OpenPage_Melody()
    {
        if (GetContainerBtnHandler("旋律").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            OpenPage(m_PC_Page_SingleTone);
            DrawerManager.InitDrawersAsync_Listen(TypeName.Melody, (initedCount) =>
            {
                m_Text_Title.text = "旋律[已加载 " + initedCount + " 项]";
                m_Text_SubTitle.text = "<所有本章节为整曲，只在第一首显示谱号，如默写在每条前加拍号>";
            }, () =>
            {
                m_Text_Title.text = "旋律";
                m_Text_SubTitle.text = "<所有本章节为整曲，只在第一首显示谱号，如默写在每条前加拍号>";
            });
        }
    }
    #endregion


    // Sing
    #region Sing
    public void BtnEvent_OpenPage_Sing_SingleTone()
    {
        // Sing mode entry for single tones. It looks up the same container button name as the
        // listening entry, so one lock state gates both.
        if (GetContainerBtnHandler("单音").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            OpenPage(m_PC_Page_SingleTone);

            // Fills drawers through the Sing variant of the async loader, which DrawerManager
            // keeps apart from the listening loader.
            DrawerManager.InitDrawersAsync_Sing(TypeName.SingleTone, (initedCount) =>
            {
                m_Text_Title.text = "单音[已加载 " + initedCount + " 项]";
                m_Text_SubTitle.text = "";
            }, () =>
            {
                m_Text_Title.text = "单音";
                m_Text_SubTitle.text = "";
            });
        }
    }


    /// <summary>
    /// Sing category built synchronously after the 0.5 s delay through InitDrawers_Sing, rather
    /// than by the async loader.
    /// </summary>
    public void BtnEvent_OpenPage_Sing_Melody()
    {
        if (GetContainerBtnHandler("旋律").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "旋律";
                m_Text_SubTitle.text = "";
                InitDrawers_Sing(TypeName.Melody);
                OpenPage(m_PC_Page_SingleTone);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Sing tutorial category loaded asynchronously, with the item count shown in the title.
    /// </summary>
    public void BtnEvent_OpenPage_Sing_Child()
    {
        if (GetContainerBtnHandler("视唱教程").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            OpenPage(m_PC_Page_SingleTone);

            // Uses TypeName.Child, which InitDrawers_Sing maps to the tutorial category key in
            // s_SingDataDic.
            DrawerManager.InitDrawersAsync_Sing(TypeName.Child, (initedCount) =>
            {
                m_Text_Title.text = "视唱教程[已加载 " + initedCount + " 项]";
                m_Text_SubTitle.text = "";
            }, () =>
            {
                m_Text_Title.text = "视唱教程";
                m_Text_SubTitle.text = "";
            });
        }
    }


    /// <summary>
    /// Pitch test category. Before loading, it replaces the finish handler of DynamicNoteUIManager,
    /// so that ending a sung piece shows a score dialog.
    /// </summary>
    public void BtnEvent_OpenPage_Sing_Study()
    {
        if (GetContainerBtnHandler("音准测评").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            // The finish handler is installed after the page opens and before the drawers load. It
            // is set with plain assignment, so it replaces any handler another entry installed.
            OpenPage(m_PC_Page_SingleTone);

            // 绑定一次性方法
            DynamicNoteUIManager.instance.OnSingFinishedEvent = () =>
            {
                // Reads the final score from DynamicNoteManager when singing ends and offers a
                // retry. The retry runs DynamicNoteUIManager.BtnEvent_Sing, and the other button
                // just closes the notice.
                int finalScore = DynamicNoteManager.GetSingFinalScore();
                NoticeManager.Show(string.Format("测试完成，太棒了！\n最终得分:{0}", finalScore), NoticeType.Type_3, () =>
                {
                    DynamicNoteUIManager.instance.BtnEvent_Sing();
                }, null, 0, "重试", "返回");
            };


            // Drawers for the pitch test category load asynchronously once the finish handler is
            // in place.
            DrawerManager.InitDrawersAsync_Sing(TypeName.Study, (initedCount) =>
            {
                m_Text_Title.text = "音准测评[已加载 " + initedCount + " 项]";
                m_Text_SubTitle.text = "";
            }, () =>
            {
                m_Text_Title.text = "音准测评";
                m_Text_SubTitle.text = "";
            });
        }
    }


    /// <summary>
    /// Sing category built synchronously after the delay, using TypeName.MelodyFrag.
    /// </summary>
    public void BtnEvent_OpenPage_Sing_MelodyFrag()
    {
        if (GetContainerBtnHandler("旋律片段视唱").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "旋律片段视唱";
                m_Text_SubTitle.text = "";
                InitDrawers_Sing(TypeName.MelodyFrag);
                OpenPage(m_PC_Page_SingleTone);

                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Sing category built synchronously after the delay. InitDrawers_Sing maps TypeName.Popular to
    /// a dictionary key that differs from this button's category name.
    /// </summary>
    public void BtnEvent_OpenPage_Sing_Popular()
    {
        if (GetContainerBtnHandler("流行").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "流行";
                m_Text_SubTitle.text = "";
                InitDrawers_Sing(TypeName.Popular);
                OpenPage(m_PC_Page_SingleTone);

                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Sing category built synchronously after the delay. InitDrawers_Sing maps TypeName.Classical
    /// to a dictionary key that differs from this button's category name.
    /// </summary>
    public void BtnEvent_OpenPage_Sing_Classical()
    {
        if (GetContainerBtnHandler("古典").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "古典";
                m_Text_SubTitle.text = "";
                InitDrawers_Sing(TypeName.Classical);
                OpenPage(m_PC_Page_SingleTone);

                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Sing category built synchronously after the delay, using TypeName.IntervalTraining.
    /// </summary>
    public void BtnEvent_OpenPage_Sing_IntervalTraining()
    {
        if (GetContainerBtnHandler("音程功能性练习").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "音程功能性练习";
                m_Text_SubTitle.text = "";
                InitDrawers_Sing(TypeName.IntervalTraining);
                OpenPage(m_PC_Page_SingleTone);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Starts the staged singing run at level 2 and installs a finish handler that grades each
    /// stage. A stage passes with a score of 60 or more, and level 21 or higher counts as the last
    /// stage.
    /// </summary>
    public void BtnEvent_OpenPage_Sing_Stage()
    {
        // The level is stored on DynamicNoteManager before StartSingStage runs, because the finish
        // handler later reads it back to choose the next or repeated stage.
        DynamicNoteManager.instance.m_StageLevel = 2;
        DynamicNoteManager.StartSingStage(DynamicNoteManager.instance.m_StageLevel);


        // 绑定一次性方法
        DynamicNoteUIManager.instance.OnSingFinishedEvent = () =>
        {
            // 隐藏按钮和进度条
            DynamicNoteUIManager.instance.m_Btn_Play.gameObject.SetActive(false);
            // Hides the play, pause, sing and stop buttons and the progress slider, so the result
            // dialog is the only control while the score is shown.
            DynamicNoteUIManager.instance.m_Btn_Pause.gameObject.SetActive(false);
            DynamicNoteUIManager.instance.m_Btn_Sing.gameObject.SetActive(false);
            DynamicNoteUIManager.instance.m_Btn_StopPlay.gameObject.SetActive(false);
            DynamicNoteUIManager.instance.m_Btn_StopSinging.gameObject.SetActive(false);
            DynamicNoteUIManager.instance.m_Slider_PlayProgress.gameObject.SetActive(false);

            // The score decides the branch. For example, 75 at level 5 offers the next level, and
            // 59 at level 5 offers a retry of level 5.
            int finalScore = DynamicNoteManager.GetSingFinalScore();

            if (finalScore >= 60)
            {
                // 判断是否为最后一关
                if (DynamicNoteManager.instance.m_StageLevel >= 21)
                {
                    // Shown when a stage is passed at level 21 or higher. Its only action quits
                    // the singing view, and the early return skips the next-level dialog.
                    NoticeManager.Show(string.Format("恭喜您顺利通过所有关卡！\n最终得分:{0}", finalScore), NoticeType.Type_1, () =>
                    {
                        DynamicNoteUIManager.instance.BtnEvent_Quit();
                    }, null, 0, "返回", "取消");
                    return;
                }

                // Passed dialog for an earlier stage. The first button quits, and the second
                // advances one level.
                NoticeManager.Show(string.Format("恭喜您顺利过关！\n最终得分:{0}", finalScore), NoticeType.Type_3, () =>
                {
                    DynamicNoteUIManager.instance.BtnEvent_Quit();
                }, () =>
                {
                    // Increments the stored level before restarting, so the next grading pass sees
                    // the new level. From level 20, a pass leads to level 21, which is the last
                    // stage.
                    DynamicNoteManager.instance.m_StageLevel++;
                    DynamicNoteManager.StartSingStage(DynamicNoteManager.instance.m_StageLevel);
                }, 0, "退出", "下一关");
            }
            else
            {
                // Failed dialog: the first button quits, and the second retries the same stage.
                NoticeManager.Show(string.Format("很抱歉您未能及格，请再接再厉！\n最终得分:{0}", finalScore), NoticeType.Type_3, () =>
                {
                    DynamicNoteUIManager.instance.BtnEvent_Quit();
                }, () =>
                {
                    // Restarts the current level without changing it, so failing never moves the
                    // run backward.
                    DynamicNoteManager.StartSingStage(DynamicNoteManager.instance.m_StageLevel);
                }, 0, "退出", "重试");
            }
        };
    }
    #endregion


    // Exam
    #region Exam
    public void BtnEvent_OpenPage_Exam_1()
    {
        // Exam category built synchronously after the delay through InitDrawers_Exam.
        if (GetContainerBtnHandler("套题").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "套题";
                m_Text_SubTitle.text = "";
                InitDrawers_Exam(TypeName.Exam_1);
                OpenPage(m_PC_Page_SingleTone);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Exam category keyed by its own name in s_ExamDataDic.
    /// </summary>
    public void BtnEvent_OpenPage_Exam_2()
    {
        if (GetContainerBtnHandler("真题").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "真题";
                m_Text_SubTitle.text = "";
                InitDrawers_Exam(TypeName.Exam_2);
                OpenPage(m_PC_Page_SingleTone);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Exam category keyed by its own name in s_ExamDataDic.
    /// </summary>
    public void BtnEvent_OpenPage_Exam_3()
    {
        if (GetContainerBtnHandler("旋律听辨").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "旋律听辨";
                m_Text_SubTitle.text = "";
                InitDrawers_Exam(TypeName.Exam_3);
                OpenPage(m_PC_Page_SingleTone);
                NoticeManager.Close();
            });
        }
    }
    #endregion


    // Teaching
    #region Teaching
    public void BtnEvent_OpenPage_Teaching_Pre()
    {
        // Teaching grades use the folder page instead of drawers. After the delay, this entry sets
        // the folder page titles, builds one subfolder per title through InitFolders_Teaching and
        // opens the folder style page.
        if (GetContainerBtnHandler("预备级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "预备级";
                m_Text_SubTitle_Folder.text = "";

                // Fills the folder page before it is opened, so the page appears already
                // populated.
                InitFolders_Teaching(TypeName.Teaching_Pre);

                OpenPage(m_PC_Page_FolderStyle);

                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Teaching grade entry with the same folder flow as the preparatory grade, keyed to its own
    /// TypeName.
    /// </summary>
    public void BtnEvent_OpenPage_Teaching_1()
    {
        if (GetContainerBtnHandler("一级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "一级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_1);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Teaching grade entry with the same folder flow, keyed to its own TypeName.
    /// </summary>
    public void BtnEvent_OpenPage_Teaching_2()
    {
        if (GetContainerBtnHandler("二级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "二级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_2);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }


    public void BtnEvent_OpenPage_Teaching_3()
    {
        if (GetContainerBtnHandler("三级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "三级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_3);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }

    /// <summary>
    /// Teaching grade entry with the same folder flow. InitFolders_Teaching has a case for this
    /// grade, while InitDrawers_Teaching has none.
    /// </summary>
    public void BtnEvent_OpenPage_Teaching_4()
    {
        if (GetContainerBtnHandler("四级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "四级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_4);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }

    public void BtnEvent_OpenPage_Teaching_5()
    {
        if (GetContainerBtnHandler("五级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "五级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_5);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }

    public void BtnEvent_OpenPage_Teaching_6()
    {
        if (GetContainerBtnHandler("六级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "六级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_6);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }

    public void BtnEvent_OpenPage_Teaching_7()
    {
        if (GetContainerBtnHandler("七级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "七级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_7);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }

    public void BtnEvent_OpenPage_Teaching_8()
    {
        if (GetContainerBtnHandler("八级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "八级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_8);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }

    public void BtnEvent_OpenPage_Teaching_9()
    {
        if (GetContainerBtnHandler("九级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "九级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_9);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }

    /// <summary>
    /// Teaching grade entry with the same folder flow, keyed to TypeName.Teaching_10.
    /// </summary>
    public void BtnEvent_OpenPage_Teaching_10()
    {
        if (GetContainerBtnHandler("十级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "十级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_10);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }

    /// <summary>
    /// Professional grade entry with the same folder flow; its key in s_TeachingDataDic is its
    /// category name.
    /// </summary>
    public void BtnEvent_OpenPage_Teaching_Pro1()
    {
        if (GetContainerBtnHandler("专业一级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "专业一级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_Pro1);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }


    public void BtnEvent_OpenPage_Teaching_Pro2()
    {
        if (GetContainerBtnHandler("专业二级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "专业二级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_Pro2);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }


    public void BtnEvent_OpenPage_Teaching_Pro3()
    {
        if (GetContainerBtnHandler("专业三级").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title_Folder.text = "专业三级";
                m_Text_SubTitle_Folder.text = "";
                InitFolders_Teaching(TypeName.Teaching_Pro3);
                OpenPage(m_PC_Page_FolderStyle);
                NoticeManager.Close();
            });
        }
    }
    #endregion


    // Theory
    #region Theory
    public void BtnEvent_OpenPage_Theory_1()
    {
        // Theory category built synchronously after the delay through InitDrawers_Theory.
        if (GetContainerBtnHandler("理论").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "理论";
                m_Text_SubTitle.text = "";
                InitDrawers_Theory(TypeName.Theory_1);
                OpenPage(m_PC_Page_SingleTone);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Builds the theory drawers for TypeName.Theory_2. Its lock check uses the same container
    /// button name as the exam entry of that name.
    /// </summary>
    public void BtnEvent_OpenPage_Theory_2()
    {
        if (GetContainerBtnHandler("真题").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "真题";
                m_Text_SubTitle.text = "";
                InitDrawers_Theory(TypeName.Theory_2);
                OpenPage(m_PC_Page_SingleTone);
                NoticeManager.Close();
            });
        }
    }


    /// <summary>
    /// Theory category keyed by its own name in s_TheoryDataDic.
    /// </summary>
    public void BtnEvent_OpenPage_Theory_3()
    {
        if (GetContainerBtnHandler("趣味乐理").IsLocked)
        {
            WeChatUIManager.ShowPaymentPanel();
        }
        else
        {
            NoticeManager.Show("加载中，请稍候...", NoticeType.Type_2);
            LoginManager.ExecuteDelay(0.5f, () =>
            {
                m_Text_Title.text = "趣味乐理";
                m_Text_SubTitle.text = "";
                InitDrawers_Theory(TypeName.Theory_3);
                OpenPage(m_PC_Page_SingleTone);
                NoticeManager.Close();
            });
        }
    }
    #endregion


    /// <summary>
    /// Hides the answer picture panel; the panel's contents are left as they are.
    /// </summary>
    public void BtnEvent_CloseAnswerPicturePanel()
    {
        m_Panel_AnswerPicture.SetActive(false);
    }


    /// <summary>
    /// Hides the multi picture panel; page offsets and the page count are kept.
    /// </summary>
    public void BtnEvent_CloseMultiPicturePanel()
    {
        m_Panel_MultiPicture.SetActive(false);
    }

    /// <summary>
    /// Quits only when the confirm button of the notice is pressed; the cancel callback is null.
    /// </summary>
    public void BtnEvent_Quit()
    {
        NoticeManager.Show("是否退出应用？", NoticeType.Type_3, () =>
        {
            Application.Quit();
        }, null, 0, "确定", "取消");
    }

    /// <summary>
    /// Saves the remember password toggle as the lowercase text "true" or "false". InitPages reads
    /// that key back with bool.TryParse.
    /// </summary>
    public void OnRememberPasswordToggleChanged()
    {
        PlayerPrefs.SetString("PasswordToggleState", m_Toggle_PC_RememberPassword.isOn.ToString().ToLower());
    }


    #endregion


    #region Data&PanelInit

    #region TrueVideo

    /// <summary>
    /// Rebuilds the folders for one video category. Each distinct ID in the category's records gets
    /// one folder. Clicking a folder fills the sub page with one container per distinct SubID under
    /// that ID and then opens the sub page.
    /// </summary>
    public static void InitVideoFolder_TrueVideo(TypeName _typeName)
    {
        // 先清空
        ClearTrueVideoFolders();

        // 生成数据来源
        List<TrueVideoData> curDataList = new List<TrueVideoData>();

        // Each case copies the dictionary's list into a new List, so later work on curDataList
        // does not change the list stored in DataManager. A missing key leaves the list empty.
        switch (_typeName)
        {
            case TypeName.YueLiXueLeYuan:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TrueVideoDataDic.ContainsKey("乐理学乐园"))
                    curDataList = new List<TrueVideoData>(DataManager.s_TrueVideoDataDic["乐理学乐园"]);
                break;

            case TypeName.YiQiChangQiLai:
                if (DataManager.s_TrueVideoDataDic.ContainsKey("一起唱起来"))
                    curDataList = new List<TrueVideoData>(DataManager.s_TrueVideoDataDic["一起唱起来"]);
                break;

            case TypeName.YinYueHuiKeTing:
                if (DataManager.s_TrueVideoDataDic.ContainsKey("音乐会客厅"))
                    curDataList = new List<TrueVideoData>(DataManager.s_TrueVideoDataDic["音乐会客厅"]);
                break;

            case TypeName.YiKaoShengYueBanZou:
                if (DataManager.s_TrueVideoDataDic.ContainsKey("艺考声乐伴奏音频"))
                    curDataList = new List<TrueVideoData>(DataManager.s_TrueVideoDataDic["艺考声乐伴奏音频"]);
                break;
        }

        // 防止没数据的情况
        if (curDataList.Count == 0)
            return;

        // 生成文件夹
        List<int> IDList = new List<int>();
        // The first record seen for each ID creates the folder, and later records with that ID are
        // skipped. For example, IDs 3, 3 and 5 give two folders, built from the first record with
        // ID 3 and the record with ID 5.
        foreach (var data in curDataList)
        {
            if (IDList.Contains(data.ID))
                continue;
            // The click callback captures both this record and the whole curDataList. The
            // containers are therefore worked out again from the full list each time the folder is
            // clicked.
            VideoFolderHandler.CreateFolder(data, () =>
            {
                // Removes the containers from any earlier folder click, so containers from
                // different folders never pile up on the sub page.
                VideoContainerManager.ClearContainerIns();

                // 生成容器
                List<string> idList = new List<string>();
                foreach (var data2 in curDataList)
                {
                    // Keeps records with this folder's ID, one per SubID. Two records with ID 3
                    // and SubID "a" give a single container.
                    if (data2.ID == data.ID && !idList.Contains(data2.SubID))
                    {
                        // 创建一个容器
                        VideoContainerManager.CreateVideoContainer(data2);
                        idList.Add(data2.SubID);
                    }
                }
                // The title, subtitle and back button are found by child name on the sub page, so
                // renaming those children breaks these lookups.
                instance.m_PC_Page_TrueVideoSub.transform.Find("Text_Title").GetComponent<Text>().text = data.Title;
                instance.m_PC_Page_TrueVideoSub.transform.Find("Text_SubTitle").GetComponent<Text>().text = "";
                // Clears the back button's old listeners before adding the new one, so repeated
                // folder clicks do not register several back actions.
                instance.m_PC_Page_TrueVideoSub.transform.Find("Btn_Back").GetComponent<Button>().onClick.RemoveAllListeners();
                instance.m_PC_Page_TrueVideoSub.transform.Find("Btn_Back").GetComponent<Button>().onClick.AddListener(() =>
                {
                    OpenPage(instance.m_PC_Page_TrueVideo);
                });
                OpenPage(instance.m_PC_Page_TrueVideoSub);
            });
            // Records the ID only after its folder is made, which is what makes the Contains check
            // above skip the later duplicates.
            IDList.Add(data.ID);
        }
    }

    #endregion


    #region Listen

    /// <summary>
    /// Builds listening drawers synchronously: it clears the old drawers, takes the category's
    /// records, creates one drawer per distinct ID with its children and then sizes the scroll
    /// content. Returns early, with the drawers cleared, when there is no data.
    /// </summary>
    public static void InitDrawers_Listen(TypeName _typeName)
    {
        // 先清空
        DrawerManager.ClearDrawers();

        // 生成数据来源
        List<ListenData> dataList = new List<ListenData>();

        switch (_typeName)
        {
            case TypeName.SingleTone:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_ListenDataDic.ContainsKey("单音"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["单音"]);
                break;

            case TypeName.Interval:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_ListenDataDic.ContainsKey("音程"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["音程"]);
                break;

            case TypeName.Chord:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_ListenDataDic.ContainsKey("和弦"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["和弦"]);
                break;

            case TypeName.Beat:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_ListenDataDic.ContainsKey("节奏"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["节奏"]);
                break;

            case TypeName.Melody:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_ListenDataDic.ContainsKey("旋律"))
                    dataList = new List<ListenData>(DataManager.s_ListenDataDic["旋律"]);
                break;
        }

        // 防止没数据的情况
        if (dataList == null || dataList.Count == 0)
            return;

        // 生成文件夹
        List<int> IDList = new List<int>();
        // One drawer per distinct ID. CreateDrawerChild receives the whole list and picks out that
        // drawer's children from it.
        foreach (var data in dataList)
        {
            if (IDList.Contains(data.ID))
                continue;
            DrawerManager.CreateDrawerChild(DrawerManager.CreateDrawer(data), dataList);
            IDList.Add(data.ID);
        }

        // Total height is drawer count × drawer height plus one spacing between each pair. For
        // example, 5 drawers of height 100 with spacing 10 give 500 + 40 = 540.
        DrawerManager.instance.m_HeightSum = DrawerManager.instance.m_DrawerList.Count * DrawerManager.instance.m_DrawerSize.y + (DrawerManager.instance.m_DrawerList.Count - 1) * DrawerManager.instance.m_DrawerVerticalSpacing;
        // Content height gets 100 extra pixels beyond that sum, so the last drawer can scroll
        // fully into view; the width is the drawer width.
        DrawerManager.instance.m_DrawersParent.content.sizeDelta = new Vector2(DrawerManager.instance.m_DrawerSize.x, DrawerManager.instance.m_HeightSum + 100);
    }

    #endregion


    #region Sing

    /// <summary>
    /// Sing version of the drawer build. Its cases map TypeName to dictionary keys; some keys
    /// differ from the button's category name. Every drawer's children are told the current tab and
    /// TypeName.
    /// </summary>
    public static void InitDrawers_Sing(TypeName _typeName)
    {
        // 先清空
        DrawerManager.ClearDrawers();

        // 生成数据来源
        List<SingData> dataList = new List<SingData>();

        switch (_typeName)
        {
            case TypeName.Child:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_SingDataDic.ContainsKey("视唱教程"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["视唱教程"]);
                break;

            case TypeName.Study:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_SingDataDic.ContainsKey("音准测评"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["音准测评"]);
                break;

            case TypeName.Popular:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_SingDataDic.ContainsKey("流行篇"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["流行篇"]);
                break;

            case TypeName.MelodyFrag:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_SingDataDic.ContainsKey("旋律片段视唱"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["旋律片段视唱"]);
                break;

            case TypeName.IntervalTraining:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_SingDataDic.ContainsKey("音程功能性练习"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["音程功能性练习"]);
                break;

            case TypeName.Classical:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_SingDataDic.ContainsKey("古典篇"))
                    dataList = new List<SingData>(DataManager.s_SingDataDic["古典篇"]);
                break;
        }

        // 防止没数据的情况
        if (dataList == null || dataList.Count == 0)
            return;

        // 生成文件夹
        List<int> IDList = new List<int>();
        foreach (var data in dataList)
        {
            if (IDList.Contains(data.ID))
                continue;
            var drawer = DrawerManager.CreateDrawer(data);
            // Passes the selected tab and the TypeName, so DrawerManager can build children that
            // fit this sing category.
            DrawerManager.CreateDrawerChild(instance.CurSelectedLabel ,_typeName, drawer, dataList);
            IDList.Add(data.ID);
        }

        DrawerManager.instance.m_HeightSum = DrawerManager.instance.m_DrawerList.Count * DrawerManager.instance.m_DrawerSize.y + (DrawerManager.instance.m_DrawerList.Count - 1) * DrawerManager.instance.m_DrawerVerticalSpacing;
        DrawerManager.instance.m_DrawersParent.content.sizeDelta = new Vector2(DrawerManager.instance.m_DrawerSize.x, DrawerManager.instance.m_HeightSum + 100);
    }

    #endregion


    #region Exam

    /// <summary>
    /// Exam version of the drawer build: clear, copy the category list, one drawer per distinct ID,
    /// then size the content with the same height formula.
    /// </summary>
    public static void InitDrawers_Exam(TypeName _typeName)
    {
        // 先清空
        DrawerManager.ClearDrawers();

        // 生成数据来源
        List<ExamData> dataList = new List<ExamData>();

        switch (_typeName)
        {
            case TypeName.Exam_1:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_ExamDataDic.ContainsKey("套题"))
                    dataList = new List<ExamData>(DataManager.s_ExamDataDic["套题"]);
                break;

            case TypeName.Exam_2:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_ExamDataDic.ContainsKey("真题"))
                    dataList = new List<ExamData>(DataManager.s_ExamDataDic["真题"]);
                break;

            case TypeName.Exam_3:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_ExamDataDic.ContainsKey("旋律听辨"))
                    dataList = new List<ExamData>(DataManager.s_ExamDataDic["旋律听辨"]);
                break;
        }

        // 防止没数据的情况
        if (dataList == null || dataList.Count == 0)
            return;

        // 生成文件夹
        List<int> IDList = new List<int>();
        foreach (var data in dataList)
        {
            if (IDList.Contains(data.ID))
                continue;
            var drawer = DrawerManager.CreateDrawer(data);
            // Passes the current tab along with the drawer and the full list.
            DrawerManager.CreateDrawerChild(instance.CurSelectedLabel ,drawer, dataList);
            IDList.Add(data.ID);
        }

        DrawerManager.instance.m_HeightSum = DrawerManager.instance.m_DrawerList.Count * DrawerManager.instance.m_DrawerSize.y + (DrawerManager.instance.m_DrawerList.Count - 1) * DrawerManager.instance.m_DrawerVerticalSpacing;
        DrawerManager.instance.m_DrawersParent.content.sizeDelta = new Vector2(DrawerManager.instance.m_DrawerSize.x, DrawerManager.instance.m_HeightSum + 100);
    }

    #endregion


    #region Teaching

    /// <summary>
    /// Drawer version of the teaching build. Its switch covers the preparatory grade and grades one
    /// to three; any other TypeName leaves the list empty, and the method returns after clearing
    /// the drawers.
    /// </summary>
    public static void InitDrawers_Teaching(TypeName _typeName)
    {
        // 先清空
        DrawerManager.ClearDrawers();

        // 生成数据来源
        List<TeachingData> dataList = new List<TeachingData>();

        switch (_typeName)
        {
            case TypeName.Teaching_Pre:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("预备级"))
                    dataList = new List<TeachingData>(DataManager.s_TeachingDataDic["预备级"]);
                break;

            case TypeName.Teaching_1:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("一级"))
                    dataList = new List<TeachingData>(DataManager.s_TeachingDataDic["一级"]);
                break;

            case TypeName.Teaching_2:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("二级"))
                    dataList = new List<TeachingData>(DataManager.s_TeachingDataDic["二级"]);
                break;

            case TypeName.Teaching_3:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("三级"))
                    dataList = new List<TeachingData>(DataManager.s_TeachingDataDic["三级"]);
                break;
        }

        // 防止没数据的情况
        if (dataList == null || dataList.Count == 0)
            return;

        // 生成文件夹
        List<int> IDList = new List<int>();
        foreach (var data in dataList)
        {
            if (IDList.Contains(data.ID))
                continue;
            var drawer = DrawerManager.CreateDrawer(data);
            DrawerManager.CreateDrawerChild(instance.CurSelectedLabel ,drawer, dataList);
            IDList.Add(data.ID);
        }

        DrawerManager.instance.m_HeightSum = DrawerManager.instance.m_DrawerList.Count * DrawerManager.instance.m_DrawerSize.y + (DrawerManager.instance.m_DrawerList.Count - 1) * DrawerManager.instance.m_DrawerVerticalSpacing;
        DrawerManager.instance.m_DrawersParent.content.sizeDelta = new Vector2(DrawerManager.instance.m_DrawerSize.x, DrawerManager.instance.m_HeightSum + 100);
    }

    /// <summary>
    /// Builds the teaching folder page for one grade. It resolves the grade's dictionary key and
    /// has DataManager group that grade's records. It then creates one subfolder per group title
    /// and gives it that group's records and the VIP level of the group's first record.
    /// </summary>
    public static void InitFolders_Teaching(TypeName _typeName)
    {
        FolderManager.ClearFolders();
        // 生成数据来源
        List<TeachingData> dataList = new List<TeachingData>();
        // Holds the dictionary key and stays null when the grade's key is absent, which the null
        // check below turns into an early return.
        string dataSource = null;
        switch (_typeName)
        {
            case TypeName.Teaching_Pre:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("预备级"))
                    dataSource = "预备级";
                break;

            case TypeName.Teaching_1:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("一级"))
                    dataSource = "一级";
                break;

            case TypeName.Teaching_2:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("二级"))
                    dataSource = "二级";
                break;

            case TypeName.Teaching_3:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("三级"))
                    dataSource = "三级";
                break;

            case TypeName.Teaching_4:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("四级"))
                    dataSource = "四级";
                break;

            case TypeName.Teaching_5:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("五级"))
                    dataSource = "五级";
                break;

            case TypeName.Teaching_6:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("六级"))
                    dataSource = "六级";
                break;

            case TypeName.Teaching_7:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("七级"))
                    dataSource = "七级";
                break;

            case TypeName.Teaching_8:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("八级"))
                    dataSource = "八级";
                break;

            case TypeName.Teaching_9:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("九级"))
                    dataSource = "九级";
                break;

            case TypeName.Teaching_10:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("十级"))
                    dataSource = "十级";
                break;

            case TypeName.Teaching_Pro1:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("专业一级"))
                    dataSource = "专业一级";
                break;

            case TypeName.Teaching_Pro2:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("专业二级"))
                    dataSource = "专业二级";
                break;

            case TypeName.Teaching_Pro3:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TeachingDataDic.ContainsKey("专业三级"))
                    dataSource = "专业三级";
                break;
        }

        // 防止没数据的情况
        if (dataSource == null)
            return;

        // Copies the grade's list so DataManager.CreateDataStruct works on a copy rather than on
        // the stored list.
        dataList = new List<TeachingData>(DataManager.s_TeachingDataDic[dataSource]);

        // 防止没数据的情况
        if (dataList.Count == 0)
            return;

        // 数据转成结构化
        DataManager.CreateDataStruct(dataList);

        // 生成文件夹
        var keyList = new List<string>(DataManager.s_TeachingDataStructDic[dataSource].Keys);
        // The titles are copied into a new list before the loop, so the dictionary is not
        // enumerated while folders are being made.
        foreach (var title in keyList)
        {
            var folder = FolderManager.CreateSubFolder<TeachingData>(title
            );
            // Each folder gets the values of its title's inner dictionary, in that dictionary's
            // enumeration order.
            folder.m_TeachingDataList = new List<TeachingData>(DataManager.s_TeachingDataStructDic[dataSource][title].Values);
            // The unlock level comes only from the first record of the group, so the group's other
            // records do not affect it.
            folder.UnlockVIPLevel = folder.m_TeachingDataList[0].VipLevel;
        }
    }

    #endregion


    #region Theory

    /// <summary>
    /// Theory version of the drawer build, with the same clear, dedupe by ID and height sizing as
    /// the exam build.
    /// </summary>
    public static void InitDrawers_Theory(TypeName _typeName)
    {
        // 先清空
        DrawerManager.ClearDrawers();

        // 生成数据来源
        List<TheoryData> dataList = new List<TheoryData>();

        switch (_typeName)
        {
            case TypeName.Theory_1:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TheoryDataDic.ContainsKey("理论"))
                    dataList = new List<TheoryData>(DataManager.s_TheoryDataDic["理论"]);
                break;

            case TypeName.Theory_2:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TheoryDataDic.ContainsKey("真题"))
                    dataList = new List<TheoryData>(DataManager.s_TheoryDataDic["真题"]);
                break;

            case TypeName.Theory_3:
                // 先从数据字典里把数据拿出来
                if (DataManager.s_TheoryDataDic.ContainsKey("趣味乐理"))
                    dataList = new List<TheoryData>(DataManager.s_TheoryDataDic["趣味乐理"]);
                break;
        }

        // 防止没数据的情况
        if (dataList == null || dataList.Count == 0)
            return;

        // 生成文件夹
        List<int> IDList = new List<int>();
        foreach (var data in dataList)
        {
            if (IDList.Contains(data.ID))
                continue;
            var drawer = DrawerManager.CreateDrawer(data);
            DrawerManager.CreateDrawerChild(instance.CurSelectedLabel, drawer, dataList);
            IDList.Add(data.ID);
        }

        // Same height formula as the other drawer builds; for example, 3 drawers of height 80 with
        // spacing 20 give 240 + 40 = 280, and the content is 380 tall.
        DrawerManager.instance.m_HeightSum = DrawerManager.instance.m_DrawerList.Count * DrawerManager.instance.m_DrawerSize.y + (DrawerManager.instance.m_DrawerList.Count - 1) * DrawerManager.instance.m_DrawerVerticalSpacing;
        DrawerManager.instance.m_DrawersParent.content.sizeDelta = new Vector2(DrawerManager.instance.m_DrawerSize.x, DrawerManager.instance.m_HeightSum + 100);
    }

    #endregion


    // 清空动态生成的video文件夹
    public static void ClearTrueVideoFolders()
    {
        // Destroys the GameObject of every tracked folder. Entries that are already destroyed
        // compare equal to null under Unity's overloaded equality and are skipped.
        for (int i = 0; i < s_VideoFolderHandlerList.Count; i++)
        {
            if (s_VideoFolderHandlerList[i] != null)
                Destroy(s_VideoFolderHandlerList[i].gameObject);
        }
        // Empties the list after destroying, so the next build starts from zero entries.
        s_VideoFolderHandlerList.Clear();
    }

    #endregion


    #region InternalMethods

    /// <summary>
    /// Collects every LabelHelper under the UI root, inactive ones included, in hierarchy order.
    /// Each label's list index becomes its ID, and the TrueVideo tab is then selected through the
    /// property so the marks and pages are set at once.
    /// </summary>
    private void InitLabels()
    {
        m_MainMenuLabelList = new List<LabelHelper>(m_UIRoot.GetComponentsInChildren<LabelHelper>(true));
        // Label IDs follow hierarchy order, so reordering the labels in the scene changes which
        // label matches each LabelType value.
        for (int i = 0; i < m_MainMenuLabelList.Count; i++)
            m_MainMenuLabelList[i].m_ID = i;
        CurSelectedLabel = LabelType.TrueVideo;
    }


    /// <summary>
    /// Collects all container buttons under the root panel, inactive ones included.
    /// GetContainerBtnHandler searches only this list, so buttons added later are not found.
    /// </summary>
    private void InitContainerBtns()
    {
        s_ContainerBtnList = new List<ContainerBtnHandler>(m_PC_RootPanel.GetComponentsInChildren<ContainerBtnHandler>(true));
    }


    /// <summary>
    /// Collects the pages, opens the login page and restores the remember password toggle and the
    /// saved password from PlayerPrefs.
    /// </summary>
    private void InitPages()
    {
        m_PageList = new List<PageHelper>(m_PC_RootPanel.GetComponentsInChildren<PageHelper>(true));

        // 进第一个页面时做一些初始化操作

        OpenPage(m_PC_Page_Login);

        // 如果保存了之前的状态，按照保存状态显示
        bool _tmpbool;
        // A missing key reads as an empty string, which fails to parse. Then the toggle is left
        // unchanged and the password field is cleared.
        if (bool.TryParse(PlayerPrefs.GetString("PasswordToggleState"), out _tmpbool))
        {
            m_Toggle_PC_RememberPassword.isOn = _tmpbool;
            if (_tmpbool)
            {
                // The saved password is filled in only when the stored toggle state parses to
                // true.
                m_InputField_PC_UserPassword.text = PlayerPrefs.GetString("Password");
            }
            else
                m_InputField_PC_UserPassword.text = "";
        }
        // 如果没保存状态，默认显示空值
        else
            m_InputField_PC_UserPassword.text = "";
    }


    public void OnPasswordValueChanged()
    {

    }

    #endregion


    #region MultiPic

    /// <summary>
    /// Stores the pointer position at drag start for the end of drag comparison.
    /// </summary>
    public void TriggerEvent_MultiPicBeginDrag()
    {
        m_BeginDragPointerPos = Input.mousePosition;
    }


    // 松开时复位位置
    public void TriggerEvent_MultiPicEndDrag()
    {
        // 图片宽度
        var imgWidth = m_Img_MultiPicPrefab.GetComponent<RectTransform>().sizeDelta.x;
        // 当前页码
        m_CurPageNum = (int)(m_CurPosX / imgWidth);

        // Snaps the strip to a whole page when a drag ends. Moving right targets the previous
        // page, and moving left targets the next one. A drag with no horizontal movement, or one
        // at an edge, keeps the last target, so TurnPage snaps back to it.
        if (Input.mousePosition.x > m_BeginDragPointerPos.x)
        {
            // 往右滑动
            if (m_CurPageNum > 0)
            {
                // Previous page offset. For example, page 2 with 800 pixel images targets 800.
                m_TargetPosX = (m_CurPageNum - 1) * imgWidth;
            }
        }
        else if (Input.mousePosition.x < m_BeginDragPointerPos.x)
        {
            // 往左滑动
            if (m_CurPageNum < m_TotalPageNum - 1)
            {
                // Next page offset. For example, page 2 of 5 with 800 pixel images targets 2400;
                // on page 4 of 5 nothing changes.
                m_TargetPosX = (m_CurPageNum + 1) * imgWidth;
            }
        }

        // Runs even when the target did not change, so a partial drag is pulled back to the
        // current page.
        TurnPage();
    }


    /// <summary>
    /// Updates the arrow buttons for the target page, then starts the animation toward
    /// m_TargetPosX.
    /// </summary>
    private void TurnPage()
    {
        var imgWidth = m_Img_MultiPicPrefab.GetComponent<RectTransform>().sizeDelta.x;

        // 首尾隐藏按钮
        if (m_TotalPageNum == 1)
        {
            // With a single picture, both arrows are hidden.
            m_Btn_PageTurnLeft.gameObject.SetActive(false);
            m_Btn_PageTurnRight.gameObject.SetActive(false);
        }
        else if (m_TargetPosX / imgWidth == 0)
        {
            // Target at offset 0 is the first page: the left arrow is hidden and the right arrow
            // shown.
            m_Btn_PageTurnLeft.gameObject.SetActive(false);
            m_Btn_PageTurnRight.gameObject.SetActive(true);
        }
        else if (m_TargetPosX / imgWidth == m_TotalPageNum - 1)
        {
            // Target equal to (count − 1) × width is the last page: the right arrow is hidden. For
            // 5 pages of 800 pixels, that offset is 3200.
            m_Btn_PageTurnLeft.gameObject.SetActive(true);
            m_Btn_PageTurnRight.gameObject.SetActive(false);
        }
        else
        {
            m_Btn_PageTurnLeft.gameObject.SetActive(true);
            m_Btn_PageTurnRight.gameObject.SetActive(true);
        }

        // Each call starts a new coroutine; earlier ones are not stopped, so quick repeated turns
        // can run animations side by side.
        StartCoroutine(ITurnPage());
    }


    /// <summary>
    /// Moves the content from m_CurPosX to m_TargetPosX in 20 frames, then re-enables scrolling and
    /// updates the page label.
    /// </summary>
    private IEnumerator ITurnPage()
    {
        // Disables the ScrollRect during the animation, so its own drag and inertia do not move
        // the content at the same time.
        m_ScrollRect_MultiPic.enabled = false;
        var stepCount = 20;
        for (int i = 0; i < stepCount; i++)
        {
            // The fraction is i/20, which never reaches 1. For example, from 0 to 800 the steps
            // are 0, 40, 80 and so on up to 760.
            float offsetX = Mathf.Lerp(m_CurPosX, m_TargetPosX, i / (float)(stepCount));
            if (i == stepCount - 1)
            {
                // The last step lands exactly on the target and commits it as the new resting
                // offset, the only place m_CurPosX changes.
                offsetX = m_TargetPosX;
                m_CurPosX = m_TargetPosX;
            }

            // Content moves left by the offset, so a larger offset shows a later picture.
            m_ScrollRect_MultiPic.content.localPosition = Vector2.left * offsetX;
            yield return new WaitForEndOfFrame();
        }

        // Scrolling is restored only after the content has reached its target.
        m_ScrollRect_MultiPic.enabled = true;

        // 当前5/100这样的形式
        float curNum = m_TargetPosX / m_Img_MultiPicPrefab.GetComponent<RectTransform>().sizeDelta.x + 1;
        // The page label is one based. For example, target 1600 with 800 pixel images shows "3/5"
        // when there are 5 pages.
        m_Text_PicturePageNum.text = curNum.ToString() + "/" + m_TotalPageNum.ToString();
    }


    /// <summary>
    /// Left arrow: targets the previous page unless the strip is already on the first one, then
    /// animates.
    /// </summary>
    public void BtnEvent_PageLeft()
    {
        // 图片宽度
        var imgWidth = m_Img_MultiPicPrefab.GetComponent<RectTransform>().sizeDelta.x;
        // 当前页码
        m_CurPageNum = (int)(m_CurPosX / imgWidth);

        // On page 0 the target keeps its last value, so TurnPage just snaps back to that value.
        if (m_CurPageNum > 0)
        {
            m_TargetPosX = (m_CurPageNum - 1) * imgWidth;
        }

        TurnPage();
    }


    /// <summary>
    /// Right arrow: targets the next page unless the strip is on the last one, then animates.
    /// </summary>
    public void BtnEvent_PageRight()
    {
        // 图片宽度
        var imgWidth = m_Img_MultiPicPrefab.GetComponent<RectTransform>().sizeDelta.x;
        // 当前页码
        m_CurPageNum = (int)(m_CurPosX / imgWidth);

        // The bound is m_TotalPageNum − 1; for example, with 5 pages the last index that still
        // moves right is 3.
        if (m_CurPageNum < m_TotalPageNum - 1)
        {
            m_TargetPosX = (m_CurPageNum + 1) * imgWidth;
        }

        TurnPage();
    }

    #endregion


    /// <summary>
    /// Lets Enter submit the login form, but only while the login page is active.
    /// </summary>
    private void KeyboardInput()
    {
        // activeSelf checks only the page's own flag, not whether its parents are active.
        if (m_PC_Page_Login.activeSelf)
        {
            // GetKeyDown fires once per press, so holding Enter does not send repeated logins.
            if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
            {
                BtnEvent_Login();
            }
        }
    }


    /// <summary>
    /// Linear search of the container buttons, returning the first one whose CategoryName equals
    /// the argument exactly.
    /// </summary>
    public ContainerBtnHandler GetContainerBtnHandler(string _categoryName)
    {
        foreach (var item in s_ContainerBtnList)
        {
            if (item.CategoryName == _categoryName)
            {
                return item;
            }
        }
        // Returns null when no button has that category name.
        return null;
    }
}
