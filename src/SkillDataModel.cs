/*
 * Localized data record for a skill: a type, five generic function arguments, a match count, and
 * sound and animation ids.
 */
using UnityEngine;

public class SkillDataModel : BaseLocalizationDataModel
{
	public int skillType;
	public int skillFuncArg1;
	public float skillFuncArg2;
	public int skillFuncArg3;
	public int skillFuncArg4;
	public int skillFuncArg5;
	public int matchToAct;
    public string soundId;
    public string animationId;
}
