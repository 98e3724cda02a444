/// <summary>
/// The resource popup selling crystals.
/// </summary>
public class BuyASCPopUpController : BuyResourcesPopUpController
{
	public new class Model : BuyResourcesPopUpController.Model
	{
		public Model()
		{
			shopType = ShopDataModel.ShopItemType.Crystal;
		}
	}
}
