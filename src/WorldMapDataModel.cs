using UnityEngine;

/// <summary>
/// World map record; bundleId is an int here, unlike the string in GiftDataModel.
/// </summary>
public class WorldMapDataModel : BaseLocalizationDataModel
{
    public int eventId;
    public int bundleId;
}
