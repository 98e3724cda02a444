/*
 * Localized data record holding a boss shop item's base price, price increment, payment currency
 * and three generic arguments.
 */
using UnityEngine;

public class BossShopDataModel : BaseLocalizationDataModel
{
	public int priceIncrement;
	public int priceBase;
	public PurchaseCurrency paymentType;
    public int arg1;
    public int arg2;
    public string arg3;
}
