/*
 * Extends the UI scroll view so other code can register one callback each for begin-drag, drag and
 * end-drag. Each override runs the base scrolling first and then the stored callback, if one is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Scroll : ScrollRect 
{
    public delegate void DragEvent(PointerEventData eventData);

    DragEvent m_Event;
    DragEvent m_EndEvent;
    DragEvent m_BenginEvent;

	public Scroll()
	{

	}

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Each setter replaces the stored callback rather than adding to it, so only the latest one
    /// per phase runs; passing null turns that phase off.
    /// </summary>
    public void SetDragEvent(DragEvent ev)
    {
        m_Event = ev;
    }

    public void SetEndDragEvent(DragEvent ev)
    {
        m_EndEvent = ev;
    }

    public void SetBeginDragEvent(DragEvent ev)
    {
        m_BenginEvent = ev;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        if (m_Event != null)
        {
            m_Event(eventData);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        if (m_EndEvent != null)
        {
            m_EndEvent(eventData);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        if (m_BenginEvent != null)
        {
            m_BenginEvent(eventData);
        }
    }
}
