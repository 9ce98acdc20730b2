/*
 * Cards subclass with an empty Start; ProfileController uses it for its best-hand layouts.
 */
using UnityEngine;

public class ProfileControllerCardsBehavior : Cards
{
	void Start ()
	{
	}
}
