/*
 * Checks for a newer Android build of the app and installs it. Unless DataManager reports local
 * loading, Start compares Application.version with a version string downloaded from a fixed
 * address and shows the update panel when the remote version is higher. It also fills in the
 * downloaded update log and wires two buttons: one downloads the package into persistentDataPath
 * with a progress slider and then installs it, and the other installs whatever file is already at
 * that path. Awake must set the static instance before DownloadApk runs, because DownloadApk's
 * callbacks reach the slider through it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UpdateManager : MonoBehaviour
{
    public static UpdateManager instance;

    public GameObject m_Panel_UpdateNotice;
    public Text m_Text_UpdateNotice;
    public Text m_Text_UpdateLog;
    public Slider m_Slider_DownloadProgress;
    public Button m_Btn_Download;
    public Button m_Btn_Install;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (DataManager.instance.m_IsLocalLoad == true)
        {
            return;
        }

        CheckNewVersion();

        // Must match the path DownloadApk writes to, or the install button would point at a
        // different file.
        var savePath = Path.Combine(Application.persistentDataPath, "Clairaudience.apk");

        // 进度条初始化为隐藏
        m_Slider_DownloadProgress.gameObject.SetActive(false);

        DataManager.DownloadFileString("https://downloads.example/apk/Clairaudience/Clairaudience_UpdateLog.txt", (str)=>
        {
            m_Text_UpdateLog.text = str;
        });
        m_Btn_Download.onClick.AddListener(() =>
        {
            var apkURL = "https://downloads.example/apk/Clairaudience/Clairaudience_WX.apk";
            m_Btn_Download.gameObject.SetActive(false);
            m_Btn_Install.gameObject.SetActive(false);

            m_Slider_DownloadProgress.gameObject.SetActive(true);

            DownloadApk(apkURL,()=> 
            {
                m_Panel_UpdateNotice.SetActive(false);
                InstallApp(savePath);
            });
        });
        m_Btn_Install.onClick.AddListener(() =>
        {
            m_Btn_Download.gameObject.SetActive(false);
            m_Btn_Install.gameObject.SetActive(false);
            InstallApp(savePath);
        });
    }

    public static void DownloadApk(string _url, UnityAction _action)
    {
        DataManager.DownloadFileBytes(_url, (progress) =>
        {
            instance.m_Slider_DownloadProgress.value = progress;
        }, (data)=>
        {
            var savePath = Path.Combine(Application.persistentDataPath, "Clairaudience.apk");
            // Runs only once DownloadFileBytes hands back the bytes; WriteAllBytes overwrites any
            // earlier file with this name, and then the callback starts installation.
            File.WriteAllBytes(savePath, data);
            _action?.Invoke();
        });
    }

    public static void InstallApp(string _apkPath)
    {
        // Calls an Android Java plugin through JNI, passing the application context taken from
        // Unity's current activity; outside Android, or without the plugin, the call throws and
        // the error text is shown in a notice instead.
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject context = curActivity.Call<AndroidJavaObject>("getApplicationContext");

            AndroidJavaClass installer = new AndroidJavaClass("com.rallalia.apkinstall.Installer");
            installer.CallStatic("installApk", context, _apkPath);
        }
        catch (System.Exception e)
        {
            NoticeManager.Show(string.Format("安装失败，错误信息：\n{0}", e.ToString()), NoticeType.Type_1);
        }
    }

    void CheckNewVersion()
    {
        NoticeManager.Show("检测新版本", NoticeType.Type_2);
        var curVersionStr = Application.version;
        DataManager.DownloadFileString("https://downloads.example/apk/Clairaudience/Clairaudience_RemoteVersion_WX", (remoteVersionStr) =>
        {
            NoticeManager.Close();
            // System.Version needs at least major.minor, so a single-number string fails to parse;
            // for example, local 1.2.0 against remote 1.3 shows the panel, while an equal or older
            // remote version shows nothing.
            if (System.Version.TryParse(curVersionStr, out var curVersion))
            {
                if (System.Version.TryParse(remoteVersionStr, out var remoteVersion))
                {
                    if (curVersion < remoteVersion)
                    {
                        m_Panel_UpdateNotice.SetActive(true);
                        m_Text_UpdateNotice.text = string.Format("当前版本：{0}", curVersion);
                    }
                }
                else
                {
                    NoticeManager.Show("获取更新版本号失败", NoticeType.Type_1);
                }
            }
            else
            {
                NoticeManager.Show("获取本地版本号失败", NoticeType.Type_1);
            }
        });
    }
}
