/*
 * A Text that, once DataPool reports bLoadOk, swaps text of the form "@index" for the string at
 * that index. It retries every Update until the data is loaded.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Assertions;

public class MyText : Text
{
    //标记是否需要重置属性
    bool m_bNeedRest = true;

    protected override void OnEnable()
    {
        base.OnEnable();
        ResetText();
    }

    public override void SetVerticesDirty()
    {
        base.SetVerticesDirty();
    }



    public void Update()
    {
        if (m_bNeedRest)
        {
            ResetText();
        }
    }

    //直接设置数据不进行重置
    void ResetText()
    {
        if (UnitySingleton<DataPool>.Instance != null && UnitySingleton<DataPool>.Instance.bLoadOk)
        {
            m_bNeedRest = false;
            string szKey = m_Text;
            int nIndex = 0;
            if (szKey.StartsWith("@"))
            {
                // The part after "@" must be a whole number; "@0" and text without "@" stay
                // unchanged.
                nIndex = System.Convert.ToInt32(szKey.Substring(1));
            }

            if (nIndex != 0)
            {
                m_Text = UnitySingleton<DataPool>.Instance.GetString(nIndex, new object[0]);
                // m_Text is set directly rather than through the text property, so the mesh is
                // marked dirty here.
                SetVerticesDirty();
            }
        }
    }
}
