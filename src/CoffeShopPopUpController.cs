/// <summary>
/// The resource popup selling coffee, the stamina that PVP matches spend.
/// </summary>
public class CoffeShopPopUpController : BuyResourcesPopUpController
{
	public new class Model : BuyResourcesPopUpController.Model
	{
		public Model()
		{
			shopType = ShopDataModel.ShopItemType.Stamina;
		}
	}
}
