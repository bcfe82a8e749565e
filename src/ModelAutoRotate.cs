/*
 * Spins the object each frame at the per-axis speeds in degrees per second, about its parent's
 * axes; the defaults turn it 10 degrees per second around Z.
 */
using UnityEngine;

// 自动旋转脚本
//将添加的物体就行旋转操作
public class ModelAutoRotate : MonoBehaviour {

    public float m_fSpeedX = 0.0f;
    public float m_fSpeedY = 0.0f;
    public float m_fSpeedZ = 10.0f;

    void Start () {
        
	}
    private void Update()
    {
        float dTime = Time.deltaTime;
        transform.localRotation = Quaternion.Euler(new Vector3(dTime * m_fSpeedX, dTime * m_fSpeedY, dTime * m_fSpeedZ)) * transform.localRotation;
    }
}
