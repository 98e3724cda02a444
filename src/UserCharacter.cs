using UnityEngine;
using System;

public class UserCharacter
{
	public string id;
	private CharacterDataModel _chararacterDM;
	public int power;
	public int level;
	public long updateAt;
	public long createAt;
	public int currentValue;
	public string userId;
	public int levelGrowth;
	public int cost;
	public bool isNew;
	

	public UserCharacter ()
	{

	}
	
	public CharacterDataModel characterDM {
		get {
			return _chararacterDM;
		}
		set {
			_chararacterDM=value;
		}
	}
	
	/// <summary>
	/// Interpolates linearly from base power to maxPower by levelGrowth/maxGrowthValue, then
	/// floors. Example: power 100, maxPower 200, growth 3 of 10 gives 130. Results are returned as
	/// a full int.
	/// </summary>
	public int GetNextPower(){
		double result=characterDM.power+(Convert.ToDouble(levelGrowth) /Convert.ToDouble(characterDM.maxGrowthValue))*(characterDM.maxPower - characterDM.power);

		return Mathf.FloorToInt((float)result);

	}
	
	public void SetCharacterDM(string id){
		_chararacterDM=new CharacterDataModel(id);
	}
	
	/// <summary>
	/// Needs characterDM set first, otherwise this throws.
	/// </summary>
	public bool HasTheMaxLevel (){
		return level == _chararacterDM.maxLevel;
	}


}
