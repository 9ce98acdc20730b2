/*
 * Component holding only a private string set to empty.
 */
using UnityEngine;

public class LabelRedrawController : MonoBehaviour {
	private string lblString = string.Empty;
	
}
