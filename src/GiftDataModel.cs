/*
 * Data record for a gift: its kind, the object or bundle it refers to, and a numeric value.
 */
using UnityEngine;

public class GiftDataModel : BaseDataModel
{
    public enum GiftType
    {
        PvpItem = 1,
        Coffe = 3,
        Food = 4,
        Crystal = 5,
        BundledItem = 6,
        Character = 7,
        InventorySpace = 8,
        CollectionSpace = 9

    }

    public GiftType giftType;
    public string objectId;
    public string bundleId;
    public int value;
}
