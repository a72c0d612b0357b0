/*
 * Creates and tracks the scrollable list of video entries. Start stores the static instance, loads
 * the entry prefab from Resources and finds the scroll view by its scene path, so
 * CreateVideoContainer and ClearContainerIns work only after Start has run. Each created entry is
 * added to the list so that ClearContainerIns can destroy them all.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class VideoContainerManager : MonoBehaviour
{
    public static VideoContainerManager instance;

    private VideoContainerHandler m_HandlerPrefab;

    ScrollRect m_ContainerParent;

    List<VideoContainerHandler> m_ContainerInsList = new List<VideoContainerHandler>();

    // Start is called before the first frame update
    void Start()
    {
        instance = this;

        m_HandlerPrefab = Resources.Load<VideoContainerHandler>("Prefabs/VideoContainer");

        m_ContainerParent = GameObject.Find("Canvas_UI/Panel_UI_PC/Page_PC_TrueVideoSub/Scroll View").GetComponent<ScrollRect>();
    }

    public static VideoContainerHandler CreateVideoContainer(TrueVideoData _data)
    {
        var ins = Instantiate(instance.m_HandlerPrefab);
        // Replaces the clone suffix with the title in brackets; for example, a title of A gives
        // "VideoContainer[A]".
        ins.name = ins.name.Replace("(Clone)", "[" + _data.Title + "]");
        ins.transform.SetParent(instance.m_ContainerParent.content);
        // Reset after parenting, because SetParent keeps the world transform by default and can
        // leave a scale other than one under the canvas.
        ins.transform.localScale = Vector3.one;

        ins.VideoTitle = _data.SubID;
        ins.UnlockVIPLevel = _data.VipLevel;
        ins.VideoBtn.onClick.AddListener(() =>
        {
            NoticeManager.Show("加载中...", NoticeType.Type_2);
            var videoURL = Path.Combine(DataManager.VideoFilePath, _data.VideoName + ".mp4");
            // Once the player is actually playing, the callback stops it and restarts it through
            // BtnEvent_PlayVideo, which resumes at VideoManager's stored time, and then closes the
            // loading notice.
            VideoManager.StartPlayVideoOnURL(VideoManager.instance.m_VideoPlayer, videoURL, () =>
            {
                VideoManager.instance.IsShowMainMenu = true;
                VideoManager.instance.m_MainScreen.gameObject.SetActive(true);
                VideoManager.instance.m_VideoPlayer.Stop();
                VideoManager.instance.m_VideoName = _data.SubID;
                VideoManager.instance.BtnEvent_PlayVideo();
                NoticeManager.Close();
            });
        });

        instance.m_ContainerInsList.Add(ins);

        return ins;
    }

    public static void ClearContainerIns()
    {
        for (int i = 0; i < instance.m_ContainerInsList.Count; i++)
        {
            if (instance.m_ContainerInsList[i] != null)
            {
                Destroy(instance.m_ContainerInsList[i].gameObject);
            }
        }
        instance.m_ContainerInsList.Clear();
    }
}
