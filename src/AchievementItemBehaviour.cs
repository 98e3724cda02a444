/*
 * Fills one achievement row: name and description from the assigned data model, a reward icon and
 * count from the gift cache, a progress bar, and a progress or completion label. The data model
 * must be assigned through its setter before Init, which reads it first.
 */
using System;
using UnityEngine;

public class AchievementItemBehaviour : tk2dButton
{
	[SerializeField] tk2dTextMesh _nameText;
	[SerializeField] tk2dTextMesh _descriptionText;
	[SerializeField] tk2dTextMesh _completedText;
	[SerializeField] tk2dSprite _giftIcon;
	[SerializeField] tk2dTextMesh _giftCount;
	[SerializeField] UIBar _progressBar;

	private String _achievementName;
	private String _achievementDescription;

	private AchievementDataModel _achievementDataModel;
	public AchievementDataModel AchievementDataModel
	{
		set { _achievementDataModel = value; }
	}

	public override void Awake()
	{
		base.Awake();

		// The status label starts hidden; Init decides whether to show it.
		_completedText.gameObject.SetActive(false);
	}

	public void Init(Boolean isComplete, int progress, int outOf)
	{
		_nameText.text = _achievementDataModel.name;
		_nameText.Commit();
		_descriptionText.text = _achievementDataModel.description;
		_descriptionText.Commit();

		GiftDataModel giftDM = CacheManager.giftDm[_achievementDataModel.giftId];
		int spriteId = 0;
		// Crystal, Food and Coffe gifts get their own icons; any other gift type falls back to the
		// generic gift sprite.
		switch (giftDM.giftType)
		{
		case GiftDataModel.GiftType.Crystal:
			spriteId = _giftIcon.GetSpriteIdByName("ItemIcon_Crystal");
			break;
		case GiftDataModel.GiftType.Food:
			spriteId = _giftIcon.GetSpriteIdByName("ItemIcon_Food");
			break;
		case GiftDataModel.GiftType.Coffe:
			spriteId = _giftIcon.GetSpriteIdByName("ItemIcon_Stamina");
			break;
		default:
			spriteId = _giftIcon.GetSpriteIdByName("ItemIcon_Gift");
			break;
		}
		_giftIcon.SetSprite(spriteId);
		_giftCount.text = giftDM.value.ToString();
		_giftCount.Commit();
		Log.Warning("progress: " + progress);
		Log.Warning("outOf: " + outOf);

		// A completed achievement shows a full bar as 1 of 1; otherwise the bar spans outOf, e.g.
		// progress 3 with outOf 10 fills three tenths.
		_progressBar.TotalBarValue = isComplete ? 1 : outOf;
		_progressBar.SetValue(isComplete ? 1 : progress);

		var finalProgressText = Singleton<LocalizationManager>.instance.Get("ui_achievement_complete");
		// Incomplete with outOf 3 and progress 1 gives "1/3"; incomplete with outOf 0 keeps the
		// localized complete string, but the label is then hidden.
		if(!isComplete && outOf != 0)
		{
			finalProgressText = progress.ToString() + "/" + outOf.ToString();
		}

		_completedText.text = finalProgressText;
		_completedText.Commit();
		_completedText.gameObject.SetActive((isComplete || outOf != 0) ? true : false);
	}
}
