using UnityEngine;

/// <summary>
/// One character skin of the catalog (the Obj of a HyperCasual.User.Skin).
/// </summary>
public class SkinData : ScriptableObject
{
    public Model SkinPrefab;
    public bool isForVip;
    public bool CanChangeColor;
}
