/*
 * Declares a manager interface whose Init reports success, plus asset-type and cup-type
 * enumerations.
 */
using UnityEngine;

public interface IManager
{
    bool Init();
}

public enum ASSETTYPE
{
    RE_FBX = 0,
    RE_MAT,
    RE_MODEL,
    RE_TEXTURE,
    RE_UI,
};

public enum CupType
{
    GoldCup = 0,
    SliverCup,
    CopperCup,
    CupMax,
    CupNone,
}
