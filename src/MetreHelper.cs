/*
 * Drives the metronome widget. Each beat event plays an accent sound on the first beat of a bar
 * and the normal sound on the other beats. The widget can be dragged with the pointer.
 */
using UnityEngine;
using UnityEngine.UI;

public class MetreHelper : MonoBehaviour
{
    private Image image_BG;
    public AudioClip sound_1;
    public AudioClip sound_2;

    public int speed;
    public int metre;
    public int playCount;
    public bool isDraging;

    public MetronomeController controller;

    void Start()
    {
        image_BG = GetComponent<Image>();
    }

    void Update()
    {
        // The background is reset to white every frame, so any tint lasts only until the next
        // Update.
        if (image_BG.color != Color.white)
        {
            image_BG.color = Color.white;
        }
    }

    public void OnMetreEvent()
    {
        GameObject _soundObj = new GameObject("Sound Obj ");
        AudioSource _as = _soundObj.AddComponent<AudioSource>();
        _as.playOnAwake = false;
        // With metre 4, counts 0, 4, 8 and so on play sound_1 and the others play sound_2. A metre
        // of 0 makes the int modulo throw.
        if (playCount % metre == 0)
        {
            _as.clip = sound_1;
        }
        else
        {
            _as.clip = sound_2;
        }
        _as.Play();
        // The temporary object lives exactly as long as the chosen clip, so both clips must be
        // assigned or this line throws.
        Destroy(_soundObj, _as.clip.length);
        playCount += 1;
    }

    public void OnMetreInMiddleEvent()
    {
        
    }

    public void OnDragMetronome()
    {
        transform.position = Input.mousePosition;
        isDraging = true;
    }

    public void OnDragEndMetronome()
    {
        isDraging = false;
    }
}
