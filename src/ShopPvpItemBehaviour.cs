/*
 * Shop row for PVP items. Start, Update and Init pass straight to the base row, so this row
 * differs only in its icon, whose sprite is looked up by the name "ItemIcon_" followed by the item
 * type.
 */
using UnityEngine;

public class ShopPvpItemBehaviour : ShopItemBehaviour
{
    public override void Start ()
    {
        base.Start();
    }
    
    public override void Update ()
    {
        base.Update();
    }

    public override void Init(System.Action<PurchaseCurrency> callback, System.Action optionalCB)
    {
        base.Init(callback, optionalCB);
    }

    protected override void SetItemImage()
    {
        int index = _itemIcon.GetSpriteIdByName("ItemIcon_"+_itemType.ToString());
        _itemIcon.SetSprite(index);
    }
}
