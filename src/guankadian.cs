/*
 * Marker with three child states found by name. SetLight shows dian_liang and dian_an as
 * opposites, and SetMark switches guangquan. Init hides all three, and the setters do nothing for
 * any child Init has not found.
 */
using UnityEngine;

public class guankadian : MonoBehaviour
{
    Transform m_LightPoint;
    Transform m_DrakPoint;
    Transform m_ShaningPoint;

    public void Init()
    {
        m_LightPoint = transform.Find("dian_liang");
        m_DrakPoint = transform.Find("dian_an");
        m_ShaningPoint = transform.Find("guangquan");

        m_LightPoint.gameObject.SetActive(false);
        m_DrakPoint.gameObject.SetActive(false);
        m_ShaningPoint.gameObject.SetActive(false);
    }

    public void SetLight(bool bLigth)
    {
        if (m_LightPoint)
        {
            m_LightPoint.gameObject.SetActive(bLigth);
        }
        if (m_DrakPoint)
        {
            m_DrakPoint.gameObject.SetActive(!bLigth);
        }
    }

    public void SetMark(bool bMark)
    {
        if (m_ShaningPoint)
        {
            m_ShaningPoint.gameObject.SetActive(bMark);
        }
    }

    public void SetlocalTranfrom(Vector3 v3)
    {
        // Sets the position relative to the parent, not in world space.
        transform.localPosition = v3;
    }
}
