/*
 * Forwards each pointer callback to an optional delegate, passing eventData.clickTime, and tracks
 * whether the pointer is held down. While it is held, Update calls OnReaptClickEvent repeatedly,
 * at most once per frame and only once more than m_fReaptFre seconds have passed since the last
 * call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ReaptButton : EventTrigger {
    public delegate void VoidDelegate(float time);
    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegate onUp;
    public VoidDelegate OnReaptClickEvent;

    private bool m_bIsDown = false;
    /// <summary>
    /// Time.time of the last repeat; starting at 0 lets the first held frame fire once Time.time
    /// exceeds 0.02.
    /// </summary>
    private float m_nLastTime = 0;
    /// <summary>
    /// At 60 frames per second (about 0.017 s per frame) this gap allows a repeat roughly every
    /// second frame.
    /// </summary>
    private float m_fReaptFre = 0.02f;
    public override void OnPointerClick(PointerEventData eventData)
    {
        
        if (onClick != null)
        {
            onClick(eventData.clickTime);
        }
    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(eventData.clickTime);
        }
        m_bIsDown = true;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null)
        {
            onEnter(eventData.clickTime);
        }
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null)
        {
            onExit(eventData.clickTime);
        }
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        if(onUp != null)
        {
            onUp(eventData.clickTime);
        }
        // m_nLastTime is kept on release, so a new press fires on its first frame if more than
        // 0.02 s have passed.
        m_bIsDown = false;
    }
    /// <summary>
    /// Overridden empty, so select and update-selected entries registered on the base EventTrigger
    /// are not run.
    /// </summary>
    public override void OnSelect(BaseEventData eventData)
    {
    }
    public override void OnUpdateSelected(BaseEventData eventData)
    {
    }
    public void SetClickEvent()
    {

    }

    public void SetReaptClickEvent(VoidDelegate ev)
    {
        OnReaptClickEvent = ev;
    }

    public void Update()
    {
        if(m_bIsDown)
        {
            if(OnReaptClickEvent !=null )
            {
                float curTime = Time.time;
                if (curTime - m_nLastTime > m_fReaptFre)
                {
                    if (curTime - m_nLastTime > m_fReaptFre)
                    {
                        // Passes the configured interval, not the real time elapsed.
                        OnReaptClickEvent(m_fReaptFre);
                    }
                    m_nLastTime = curTime;
                }
            }  
        }
    }
}
