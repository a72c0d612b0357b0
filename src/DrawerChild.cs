/*
 * Builds one clickable lesson entry in a list and connects its buttons to the shared media,
 * picture, singing and practice screens. Awake registers one listener per button. Each listener
 * passes its work as a callback to LoginManager.SendVerifyAccountRequest, and most callbacks begin
 * with a VIP data request. The callbacks then configure singleton managers (VideoManager,
 * AudioManager, UIManager, LabelBtnManager, ListenAndSing, DynamicNoteUIManager) from this entry's
 * public fields. Those fields are read only at click time, so whoever creates the entry can fill
 * them in after Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DrawerChild : MonoBehaviour
{
    /// <summary>
    /// Backing store for SubTitle, which is also used as the display name passed to the video and
    /// audio players and as the picture and dynamic note panel titles.
    /// </summary>
    private string _subTitle;
    public string SubTitle
    {
        get { return _subTitle; }
        set
        {
            // m_Text_SubTitle must be assigned before SubTitle is set, because the setter writes
            // to it straight away.
            _subTitle = value;
            m_Text_SubTitle.text = value;
        }
    }

    public Text m_Text_SubTitle;
    public Button m_Btn_Listen;
    public Button m_Btn_Answer;
    public Button m_Btn_Answer_Picture;
    public Button m_Btn_ListenAndSing;
    public Button m_Btn_ListenAndSingWithDynamicNote;
    public Button m_Btn_Practice;

    /// <summary>
    /// Media names have no extension or folder; handlers build full paths, e.g. m_AudioName "a1"
    /// becomes DataManager.AudioFilePath + "a1.mp3".
    /// </summary>
    public string m_AudioName;
    public string m_VideoName;
    public string m_PictureName;
    public int m_Speed;
    /// <summary>
    /// Label names separated by ';'; picture browse type 1 acts only when at least one ';' is
    /// present.
    /// </summary>
    public string m_MultiLabelBtnNames;
    public int m_ListenAndSingNoteCount;
    /// <summary>
    /// Chooses the picture branch: 1 for labelled picture, 2 for multi-page, any other value for a
    /// single picture.
    /// </summary>
    public int m_PictureBrowseType;

    /// <summary>
    /// Every button field must be assigned in the Inspector, since AddListener is called on each
    /// one without a null check.
    /// </summary>
    void Awake()
    {
        m_Btn_Listen.onClick.AddListener(() =>
        {
            LoginManager.SendVerifyAccountRequest(() =>
            {
                LoginManager.SendGetVIPDataRequest();

                NoticeManager.Show("加载中...", NoticeType.Type_2);

                // "0" marks a lesson with no video. Video takes priority over audio, and if both
                // names are "0" the button does nothing and closes the loading notice again.
                if (m_VideoName != "0")
                {
                    // E.g. m_VideoName "v3" gives DataManager.VideoFilePath + "v3.mp4".
                    string tmpVideoPath = DataManager.VideoFilePath + m_VideoName + ".mp4";
                    VideoManager.StartPlayVideoOnURL(VideoManager.instance.m_VideoPlayer, tmpVideoPath,
                    () =>
                    {
                        VideoManager.instance.IsShowMainMenu = true;
                        VideoManager.instance.m_VideoPlayer.Stop();
                        // The main screen is hidden here, while the Answer button shows it;
                        // otherwise the two video callbacks match.
                        VideoManager.instance.m_MainScreen.gameObject.SetActive(false);
                        // The player receives the display subtitle, not the file name.
                        VideoManager.instance.m_VideoName = this.SubTitle;
                        VideoManager.instance.BtnEvent_PlayVideo();
                        NoticeManager.Close();
                    }
                    );
                }
                else if(m_AudioName != "0")
                {
                    AudioManager.StartLoadAudioClipOnURL(DataManager.AudioFilePath+m_AudioName+".mp3",
                    (AudioClip downloadedAudioClip) =>
                    {
                        AudioManager.instance.m_IsShowMainMenu = true;
                        // The current source is stopped before its clip is swapped for the
                        // downloaded one.
                        AudioManager.instance.m_AudioSource.Stop();
                        AudioManager.instance.m_AudioSource.clip = downloadedAudioClip;
                        AudioManager.instance.m_AudioName = this.SubTitle;
                        AudioManager.instance.BtnEvent_PlayAudio();
                        NoticeManager.Close();
                    }
                    );
                }
                else
                {
                    NoticeManager.Close();
                }
            });
        });
        m_Btn_Answer.onClick.AddListener(() =>
        {
            LoginManager.SendVerifyAccountRequest(() =>
            {
                LoginManager.SendGetVIPDataRequest();

                NoticeManager.Show("加载中...", NoticeType.Type_2);
                // Unlike Listen, there is no "0" check here; the path is built from m_VideoName as
                // it stands.
                string tmpVideoPath = DataManager.VideoFilePath + m_VideoName + ".mp4";
                VideoManager.StartPlayVideoOnURL(VideoManager.instance.m_VideoPlayer, tmpVideoPath,
                () =>
                {
                    VideoManager.instance.IsShowMainMenu = true;
                    VideoManager.instance.m_VideoPlayer.Stop();
                    VideoManager.instance.m_MainScreen.gameObject.SetActive(true);
                    VideoManager.instance.m_VideoName = this.SubTitle;
                    VideoManager.instance.BtnEvent_PlayVideo();
                    NoticeManager.Close();
                }
                );
            });
        }
        );
        m_Btn_Answer_Picture.onClick.AddListener(() =>
        {
            LoginManager.SendVerifyAccountRequest(() =>
            {
                LoginManager.SendGetVIPDataRequest();

                // Clearing the sprite keeps the previous picture from showing while the new one
                // loads.
                UIManager.instance.m_Image_MultiPicture.sprite = null;

                // The title is set before the switch, so it changes even when a branch below opens
                // nothing.
                UIManager.instance.m_Text_PicturePanelTitle.text = SubTitle;

                switch (m_PictureBrowseType)
                {
                    case 1:
                        //若一张图片上有多个标签按钮（含一个或多个说明文字）
                        if (m_MultiLabelBtnNames.Contains(";"))
                        {
                            LabelBtnManager.InitMultiPicture(m_MultiLabelBtnNames, m_PictureName);
                            // Simulates a click on the first label button produced by
                            // InitMultiPicture.
                            LabelBtnManager.instance.m_LabelBtnList[0].OnClick();
                            UIManager.instance.m_Panel_MultiPicture.SetActive(true);
                            UIManager.instance.m_Image_MultiPicture.gameObject.SetActive(true);
                        }
                        break;
                    case 2:
                        //若为多页图片
                        if (m_PictureName.Contains(";"))
                        {
                            // The previous opening's page Images are destroyed, and the list is
                            // cleared afterwards because destroying an object does not remove its
                            // entry.
                            for (int i = 0; i < UIManager.instance.m_MultiPicComList.Count; i++)
                            {
                                Destroy(UIManager.instance.m_MultiPicComList[i].gameObject);        //销毁上一次打开时的所有图片元素Image
                            }
                            UIManager.instance.m_MultiPicComList.Clear();                           //清空图片元素容器
                            UIManager.instance.m_ScrollRect_MultiPic.horizontalNormalizedPosition = 0f;//截图控件的滚动条位置设置为面板左侧
                            // Both positions reset to 0 so browsing starts on the first page.
                            UIManager.instance.m_CurPosX = UIManager.instance.m_TargetPosX = 0;

                            // E.g. "p1;p2;p3" gives three names, so the page count becomes 3 and
                            // the counter reads "1/3".
                            List<string> tmpPictureNameList = new List<string>(m_PictureName.Split(';'));//多图名列表
                            DataManager.LoadMultiSprite(tmpPictureNameList, (List<Sprite> spriteList) =>
                            {
                                UIManager.instance.m_Panel_MultiPicture.SetActive(true);                    //打开多图面板
                                UIManager.instance.m_Image_MultiPicture.gameObject.SetActive(false);        //关闭图片显示控件
                                UIManager.instance.m_Panel_PictureBrowerControl.SetActive(true);            //启用多图浏览控件面板

                                foreach (Sprite sprite in spriteList)
                                {
                                    // Each sprite gets its own Image from the prefab, placed under
                                    // the scroll view content in load order.
                                    Image tmpImg = Instantiate<Image>(UIManager.instance.m_Img_MultiPicPrefab);//根据预制体生成一个Image组件，该组件放在滚动条的内容中

                                    // Unity appends "(Clone)" to instantiated names; it is
                                    // stripped here.
                                    tmpImg.name = tmpImg.name.Replace("(Clone)", "");
                                    tmpImg.transform.SetParent(UIManager.instance.m_ScrollRect_MultiPic.content);
                                    // SetParent keeps the world transform by default, which can
                                    // change the local scale, so the scale is reset to one.
                                    tmpImg.transform.localScale = Vector3.one;

                                    tmpImg.sprite = sprite;                                                 //放入对应的图片
                                    UIManager.instance.m_MultiPicComList.Add(tmpImg);
                                }
                                // The page count comes from the name list, not from the number of
                                // sprites returned.
                                UIManager.instance.m_TotalPageNum = tmpPictureNameList.Count;
                                UIManager.instance.m_Text_PicturePageNum.text = 1.ToString() + "/" + UIManager.instance.m_TotalPageNum.ToString();
                                // The first page has no left turn; the right button is shown only
                                // when there is more than one page.
                                UIManager.instance.m_Btn_PageTurnLeft.gameObject.SetActive(false);
                                if (UIManager.instance.m_TotalPageNum == 1)
                                {
                                    UIManager.instance.m_Btn_PageTurnLeft.gameObject.SetActive(false);
                                    UIManager.instance.m_Btn_PageTurnRight.gameObject.SetActive(false);
                                }
                                else
                                {
                                    UIManager.instance.m_Btn_PageTurnLeft.gameObject.SetActive(false);
                                    UIManager.instance.m_Btn_PageTurnRight.gameObject.SetActive(true);
                                }
                                NoticeManager.Close();
                            }
                            );
                        }
                        break;
                    default:
                        // Removes label buttons left over from an earlier labelled picture so they
                        // do not overlay a plain picture.
                        for (int i = 0; i < LabelBtnManager.instance.m_LabelBtnList.Count; i++)
                        {
                            Destroy(LabelBtnManager.instance.m_LabelBtnList[i].gameObject);     //销毁上一次打开时的所有标签按钮
                        }
                        LabelBtnManager.instance.m_LabelBtnList.Clear();                        //清空标签按钮容器

                        DataManager.LoadSprite(m_PictureName + ".png", UIManager.instance.m_Image_MultiPicture, true);
                        UIManager.instance.m_Panel_MultiPicture.SetActive(true);
                        UIManager.instance.m_Image_MultiPicture.gameObject.SetActive(true);
                        break;
                }
                // Runs for every browse type right after the switch, without waiting for pictures
                // to finish loading.
                UserCenter.StartLearningCounter();
            }
            );
        });

        m_Btn_ListenAndSing.onClick.AddListener(() =>
        {
            LoginManager.SendVerifyAccountRequest(() =>
            {
                LoginManager.SendGetVIPDataRequest();
                ListenAndSing.IsShowListenAndSingMenu = true;
                // The note count set on this entry sizes the pitch data array.
                ListenAndSing.instance.HerzDataArrayLength = m_ListenAndSingNoteCount;

                // Unlike the Listen and Answer callbacks, the main menu flag is false here and the
                // video player receives the file name, not the subtitle; no playback is started in
                // this handler.
                VideoManager.instance.IsShowMainMenu = false;
                VideoManager.instance.m_VideoPlayer.Stop();
                VideoManager.instance.m_MainScreen.gameObject.SetActive(true);
                VideoManager.instance.m_VideoName = this.m_VideoName;
            }
            );
        });
        m_Btn_ListenAndSingWithDynamicNote.onClick.AddListener(() =>
        {
            LoginManager.SendVerifyAccountRequest(() =>
            {
                // Without microphone permission a notice explains why, and its callback asks for
                // the permission; the panel is not opened on this click, so the user has to press
                // again once permission is granted.
                if (!UnityEngine.Android.Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
                {
                    NoticeManager.Show("若您要使用音准测评功能，请同意使用麦克风权限，这样我们才能将您的声音与标准音进行比较", NoticeType.Type_3, ()=>
                    {
                        UnityEngine.Android.Permission.RequestUserPermission("android.permission.RECORD_AUDIO");
                    }
                    );
                }
                else
                {
                    // The VIP request is made only once permission is present.
                    LoginManager.SendGetVIPDataRequest();

                    // Notes are built from the video name and speed under the notes parent before
                    // the panel is opened and shown.
                    DynamicNoteManager.CreateDynamicNotes(m_VideoName, m_Speed, DynamicNoteUIManager.instance.m_NotesParent);
                    DynamicNoteUIManager.OpenDynamicNotePanel();

                    DynamicNoteUIManager.instance.m_Text_MainTitle.text = SubTitle;

                    DynamicNoteUIManager.instance.m_Panel_DynamicNoteRoot.SetActive(true);
                }
            }
            );
        }
        );
        m_Btn_Practice.onClick.AddListener(() =>
        {
            LoginManager.SendVerifyAccountRequest(() =>
            {
                LoginManager.SendGetVIPDataRequest();
                // Practice hands the file name to VideoManager in ListenAndSingMode rather than
                // setting VideoManager fields directly.
                VideoManager.PlayVideo(PlayType.ListenAndSingMode, m_VideoName);
            }
            );
        });
    }
}
