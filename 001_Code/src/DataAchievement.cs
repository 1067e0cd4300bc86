using Assets.Code.Utils;
using UnityEngine;

/// <summary>
/// One asset per achievement, holding its id on each store.
/// </summary>
[CreateAssetMenu]
public class DataAchievement : SerializableScriptableObject
{
    //This ids are configured on Steam and Google Play Games
    public string SteamID;
    public string GoogleID;
    public string AppStoreID;
}
