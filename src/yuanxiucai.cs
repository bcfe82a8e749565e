/*
 * Moves the object back and forth under acceleration and swaps between two children with the
 * direction: "xiucai_zhuan" shows on the forward leg and "xiucai" on the return leg. The direction
 * flips every fTime seconds; the forward leg adds speed and acceleration, and the return leg
 * subtracts them.
 */
using UnityEngine;

public class yuanxiucai : MonoBehaviour {
    public bool bLoop = true;
    public float fTime = 1.0f;

    // Use this for initialization
    void Start()
    {
        // Both children must exist; Find returns null for a missing one, and reading gameObject
        // from null throws.
        m_xiucai1 = transform.Find("xiucai").gameObject;
        m_xiucai2 = transform.Find("xiucai_zhuan").gameObject;

        m_xiucai1.SetActive(false);
        m_xiucai2.SetActive(true);
    }

    // Update is called once per frame
    float fRunTime = 0.0f;
    public float fSpeed_X;
    public float fSpeed_Y;
    public float fSpeed_Z;
    public float fASpeed_X;
    public float fASpeed_Y;
    public float fASpeed_Z;

    bool bGoBack = false;
    GameObject m_xiucai1;
    GameObject m_xiucai2;

    void Update()
    {
        float dTime = Time.deltaTime;
        fRunTime += dTime;
        Vector3 vPosition = transform.position;

        // Example: with fTime 0.5 the direction flips every half second, so each child stays
        // visible for 0.5 seconds in turn.
        if (fRunTime >= fTime)
        {
            bGoBack = !bGoBack;
            fRunTime = 0.0f;

            if (bGoBack)
            {
                m_xiucai1.SetActive(true);
                m_xiucai2.SetActive(false);
            }
            else
            {
                m_xiucai1.SetActive(false);
                m_xiucai2.SetActive(true);
            }
        }
        if (bGoBack == false)
        {
            vPosition.x += fSpeed_X * dTime;
            vPosition.y += fSpeed_Y * dTime;
            vPosition.z += fSpeed_Z * dTime;
            fSpeed_X += fASpeed_X * dTime;
            fSpeed_Y += fASpeed_Y * dTime;
            fSpeed_Z += fASpeed_Z * dTime;
        }
        else
        {
            vPosition.x -= fSpeed_X * dTime;
            vPosition.y -= fSpeed_Y * dTime;
            vPosition.z -= fSpeed_Z * dTime;
            fSpeed_X -= fASpeed_X * dTime;
            fSpeed_Y -= fASpeed_Y * dTime;
            fSpeed_Z -= fASpeed_Z * dTime;
        }

        transform.position = vPosition;
    }
}
