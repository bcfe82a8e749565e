/*
 * Moves the object back and forth with a speed that changes under acceleration. The direction
 * flips every fTime seconds. The forward leg adds speed times frame time to the position and adds
 * acceleration to the speed; the return leg subtracts both, so the object tends to retrace its
 * path.
 */
using UnityEngine;

public class ModeAutoPosition : MonoBehaviour {

    public bool bLoop = true;
    public float fTime = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
        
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
    void Update()
    {
        float dTime = Time.deltaTime;
        fRunTime += dTime;
        Vector3 vPosition = transform.position;

        // Example: with fTime 1, fSpeed_Y 2 and no acceleration, the object rises about 2 units
        // over one second, falls about 2, and repeats.
        if (fRunTime >= fTime)
        {
            bGoBack = !bGoBack;
            fRunTime = 0.0f;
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
