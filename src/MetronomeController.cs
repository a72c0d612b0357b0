/*
 * Runs a persistent metronome panel. Awake finds its child widgets by name, links the MetreHelper
 * back to this controller and starts at one beat per bar at the minimum speed. Buttons and the
 * slider only change curSpeed and curMeter. Update copies those two values every frame into the
 * helper, the slider, the labels and the animator. Starting sets the animator's isStart flag and
 * mutes the scene's audio sources; stopping unmutes them. Opening the page while running stops
 * playback instead of showing the configuration page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MetronomeController : MonoBehaviour
{
    private const string titleText = "拍/每小节";
    public int minSpeed;
    public int maxSpeed;
    public int speedDeltaStep;
    public int curMeter;
    public int curSpeed;
    public List<MetrBtnHelper> btnHelperList = new List<MetrBtnHelper>();
    public List<AudioSource> allAudioSourceList = new List<AudioSource>();

    public Text text_Title;
    public Text text_ShowCurSpeed = null;
    public Text text_MinSpeed;
    public Text text_MaxSpeed;
    public Slider slider_Speed;
    public Button btn_OpenPage;
    public Button btn_ClosePage;
    public Button btn_SpeedUp;
    public Button btn_SpeedLow;
    public Button btn_Start;
    public Button btn_Pause;
    public Transform configPage;
    public Animator metrAnimator = null;
    public MetreHelper metreHelper;
    public bool metrState
    {
        // Returns false when there is no Animator and ignores writes in that case, so callers need
        // no null check.
        get { return metrAnimator == null ? false : metrAnimator.GetBool("isStart"); }
        set { if (metrAnimator != null) { metrAnimator.SetBool("isStart", value); } }
    }


    void Awake()
    {
        text_Title = MyTools.GetChildrenComByName<Text>(this.gameObject, "MetrTitle");
        text_ShowCurSpeed = MyTools.GetChildrenComByName<Text>(this.gameObject, "Text_Speed");
        text_MinSpeed = MyTools.GetChildrenComByName<Text>(this.gameObject, "Text_Min");
        text_MaxSpeed = MyTools.GetChildrenComByName<Text>(this.gameObject, "Text_Max");

        slider_Speed = MyTools.GetChildrenComByName<Slider>(this.gameObject, "SpeedSlider");

        btn_OpenPage = MyTools.GetChildrenComByName<Button>(this.gameObject, "Metronome");
        btn_ClosePage = MyTools.GetChildrenComByName<Button>(this.gameObject, "Background");

        btn_SpeedUp = MyTools.GetChildrenComByName<Button>(this.gameObject, "Btn_Plus");
        btn_SpeedLow = MyTools.GetChildrenComByName<Button>(this.gameObject, "Btn_Reduce");

        btn_Start = MyTools.GetChildrenComByName<Button>(this.gameObject, "Btn_Start");
        btn_Pause = MyTools.GetChildrenComByName<Button>(this.gameObject, "Btn_Pause");

        configPage = MyTools.GetChildrenComByName<Transform>(this.gameObject, "ConfigPage");

        metrAnimator = MyTools.GetChildrenComByName<Animator>(this.gameObject, "Metronome");
        metreHelper = MyTools.GetChildrenComByName<MetreHelper>(this.gameObject, "Metronome");
        metreHelper.controller = this;

        curMeter = 1;
        // Speed starts at the Inspector value of minSpeed, so minSpeed and maxSpeed must be set on
        // the component before Awake runs.
        curSpeed = minSpeed;

        text_MinSpeed.text = minSpeed.ToString();
        text_MaxSpeed.text = maxSpeed.ToString();

        // Includes inactive children; each helper receives this controller through Init.
        btnHelperList = new List<MetrBtnHelper>(GetComponentsInChildren<MetrBtnHelper>(true));
        foreach (MetrBtnHelper x in btnHelperList)
        {
            x.Init(this);
        }
    }


    void Start()
    {
        List<MetronomeController> list = new List<MetronomeController>(FindObjectsOfType<MetronomeController>());
        // Each instance that finds another controller destroys itself. Destroy takes effect at the
        // end of the frame, so the DontDestroyOnLoad call below still runs on that object.
        if (list.Count > 1)
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
    }


    void Update()
    {
        if (metreHelper != null)
        {
            metreHelper.speed = curSpeed;
            metreHelper.metre = curMeter;
        }

        // Writing the slider every frame keeps it in step with the buttons; OnSliderValueChanged
        // clamps any slider input back into range.
        slider_Speed.value = curSpeed;

        if (text_ShowCurSpeed != null)
        {
            text_ShowCurSpeed.text = curSpeed.ToString();
        }

        // At 60 beats per minute the animation plays at normal speed; 120 gives 2x speed and 30
        // gives 0.5x.
        metrAnimator.speed = curSpeed / 60f;

        // Example: with curMeter 3, the title becomes "3" followed by titleText.
        text_Title.text = curMeter.ToString() + titleText;
    }


    public void StartMetronome()
    {
        metreHelper.playCount = 0;
        metrState = true;
        btn_Start.gameObject.SetActive(false);
        btn_Pause.gameObject.SetActive(true);

        // FindObjectsOfType returns only active objects, so sources that become active later in
        // the run are not muted.
        MuteAllOtherAudioSources();
    }

    public void StopMetronome()
    {
        metrState = false;
        RecoverAllAudioSources();
        btn_Start.gameObject.SetActive(true);
        btn_Pause.gameObject.SetActive(false);
    }

    public void OpenPage()
    {
        // A tap that arrives while the helper reports a drag does nothing.
        if (metreHelper.isDraging)
        {
            return;
        }

        // While the metronome is running, this tap only stops playback; the configuration page
        // opens on a later tap.
        if (metrState)
        {
            StopMetronome();
        }
        else
        {            
            configPage.gameObject.SetActive(true);
        }
    }

    public void ClosePage()
    {
        configPage.gameObject.SetActive(false);
        // While the metronome is still running the sources stay muted, because metrState stays
        // true after the page closes.
        if (!metrState)
        {
            RecoverAllAudioSources();
        }
    }

    public void SpeedUp()
    {
        // Example: with min 40, max 200 and step 10, a curSpeed of 195 gives 205, which is clamped
        // to 200.
        curSpeed = Mathf.Clamp(curSpeed + speedDeltaStep, minSpeed, maxSpeed);
    }

    public void SpeedLow()
    {
        curSpeed = Mathf.Clamp(curSpeed - speedDeltaStep, minSpeed, maxSpeed);
    }

    public void OnSliderValueChanged()
    {
        // The cast truncates toward zero, so a non-whole slider value of 72.9 becomes 72 before
        // clamping.
        curSpeed = Mathf.Clamp((int)slider_Speed.value, minSpeed, maxSpeed);
    }

    public void MuteAllOtherAudioSources()
    {
        allAudioSourceList = new List<AudioSource>(FindObjectsOfType<AudioSource>());
        for (int i = 0; i < allAudioSourceList.Count; i++)
        {
            AudioSource x = allAudioSourceList[i];
            if (x != null)
            {
                x.mute = true;
            }
        }
    }

    public void RecoverAllAudioSources()
    {
        // Unmutes every active source found, including any that were already muted before the
        // metronome started.
        allAudioSourceList = new List<AudioSource>(FindObjectsOfType<AudioSource>());
        for (int i = 0; i < allAudioSourceList.Count; i++)
        {
            AudioSource x = allAudioSourceList[i];
            if (x != null)
            {
                x.mute = false;
            }
        }
    }
}
