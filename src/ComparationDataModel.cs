/*
 * Localized base record for data checked by comparing a value with either an equality or a
 * greater-than operation.
 */
using UnityEngine;

public class ComparationDataModel : BaseLocalizationDataModel
{
    public enum operationType
    {
        EQUALS = 1,
        GREATERTHAN = 2
    }
    public operationType operation;
    public string comparison = null;
}
