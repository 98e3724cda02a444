/*
 * Currencies a purchase can be paid in, with fixed numeric values.
 */
using UnityEngine;

public enum PurchaseCurrency
{
    Food = 4,
    Crystals = 5
}
