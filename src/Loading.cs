/*
 * Window that keeps UIWindow's Init and Show unchanged.
 */
using UnityEngine;

public class Loading : UIWindow {

    public override void Init(string szName)
    {
        base.Init(szName);
    }

    public override void Show()
    {
        base.Show();
    }
}
