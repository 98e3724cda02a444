using System.Reflection;

public class CharacterDataModel : BaseLocalizationDataModel
{
	/// <summary>
	/// The data's rarity column counts from 1 (RaritySlotBehaviour indexes its arrays with rarity - 1).
	/// </summary>
	public enum RarityType
	{
		Common = 1,
		Uncommon,
		Rare,
		SuperRare
	}

	/// <summary>
	/// The values are the piece ids of PieceBaseBehaviour.GetTypeById.
	/// </summary>
	public enum Type
	{
		Flammable = 1,
		Waterproof = 2,
		Biodegradable = 3,
		Toxic = 4,
		HighVoltage = 5
	}

	public Type type;
	public RarityType rarity;
	public int power;
	public int maxPower;
	public int maxLevel;
	public int evolution;
	public int maxEvolution;
	public string keyGrowthCurve;
	public int price;
	public int skillId1;
	public int skillId2;
	public int skillId3;
	public int unlockPlayerLevel;
	public int bundleId;
	public bool isTradable;
	public bool isEnabled;

	public CharacterDataModel()
	{
	}

	/// <summary>
	/// A copy of character id's row: from the cache, else read now from the data model (and
	/// cached). Throws when there is no such character.
	/// </summary>
	public CharacterDataModel(string id)
	{
		CharacterDataModel row;
		if (!CacheManager.characterDM.TryGetValue(id, out row))
		{
			DataModelAccess access = Singleton<DataModelQueue>.instance.access;
			AccessBase.Error error;
			lock (access)
			{
				error = access.GetSingle<CharacterDataModel>(id, out row);
			}
			if (error != null)
				throw new System.Exception(error.description);
			CacheManager.characterDM[id] = row;
		}
		foreach (FieldInfo field in typeof(CharacterDataModel).GetFields())
			field.SetValue(this, field.GetValue(row));
	}

	/// <summary>
	/// Special characters stand outside the evolution chains (evolution 0).
	/// </summary>
	public bool IsSpecial
	{
		get { return evolution == 0; }
	}

	/// <summary>
	/// The id of the first evolution of this character's chain; evolutions follow it by id.
	/// </summary>
	public int FamilyId
	{
		get { return IsSpecial ? int.Parse(id) : int.Parse(id) - (evolution - 1); }
	}

	/// <summary>
	/// Level growth reaches this at the last level, where power reaches maxPower.
	/// </summary>
	public int maxGrowthValue
	{
		get { return maxLevel; }
	}

	public string ImageAssetId
	{
		get { return "Creature_" + id + ".prefab"; }
	}

	public string AvatarAssetId
	{
		get { return "Creature_" + id + "_Avatar.prefab"; }
	}
}
