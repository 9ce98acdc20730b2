/*
 * Fills up to four gift slots from a gift map. Awake packs the four inspector-assigned controllers
 * into an array. LoadGifts then walks the map in enumeration order, looks up each gift's picture
 * and passes it with the gift's count to the next slot.
 */
using System.Collections.Generic;
using UnityEngine;


public class GiftContainer : MonoBehaviour
{
	public UISprite defaultImg;


    public StarterGiftController gift1;
    public StarterGiftController gift2;
    public StarterGiftController gift3;
    public StarterGiftController gift4;

    /// <summary>
    /// Holds exactly four slots, so a map passed to LoadGifts must have at most four entries.
    /// </summary>
    StarterGiftController[] giftList=new StarterGiftController[4];
    



    
	// Use this for initialization
	void Awake ()
    {
        giftList[0] = gift1;
        giftList[1] = gift2;
        giftList[2] = gift3;
        giftList[3] = gift4;

    }
	
	void Start()
	{
        
        
	}

    //Loads the controllers based ontwhich gifts are there

   
    public void LoadGifts(Dictionary<string,GiftConsumables> cgm)
    {
        int i = 0;
        foreach (KeyValuePair<string, GiftConsumables> entry in cgm)
        {
            string giftId = entry.Key;
            string picName = GiftManager.Instance.giftConfigMap[giftId].picture;
          

            giftList[i].Load(picName, entry.Value.fc.ToString());
            i++;

        }
    }

}
