/*
 * Card display for players other than the local one; it adds no behaviour to Cards.
 */
using UnityEngine;

public class CardsOther : Cards
{
    private void Awake()
    {
    }
}
