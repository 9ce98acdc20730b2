using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class GiftingSelectDialogBehavior : MonoBehaviour {

	public GameObject[] giftItemsArray;
	// Use this for initialization
	void Start () {
		LoadGifts();
	}

	/// <summary>
	/// Slots are filled in the map's enumeration order. Extra gifts beyond the array length are
	/// dropped, and unused slots are hidden.
	/// </summary>
	void LoadGifts(){
		int index = 0;
		foreach(KeyValuePair<string, GiftData> entry in GiftManager.Instance.giftConfigMap){
			if(index >= giftItemsArray.Length){
				break;
			}
			giftItemsArray[index].GetComponent<GiftingItemBehavior>().LoadData(entry.Value);
			index++;
		}

		// Hide other gift item containers if no gifts are left in giftConfigMap/gift config file
		for(int i=index; i < giftItemsArray.Length; i++){
			giftItemsArray[i].SetActive(false);
		}
	}
}
