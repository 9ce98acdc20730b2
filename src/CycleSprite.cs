using UnityEngine;

using System.Collections;

using System.Collections.Generic;



public class CycleSprite : MonoBehaviour

{

    /// <summary>

    /// Cycles through the game labels of popular MV games

    /// </summary>

    public UILabel[] mNamesToCyle;



    public float cycleInterval;



    // Use this for initialization

    void Start()

    {

        this.StartCoroutine(CycleSpritesEvery(this.mNamesToCyle, this.cycleInterval));

    }



    /// <summary>
    /// Shows one label at a time and hides the previous one, looping forever. An empty array ends
    /// at once.
    /// </summary>
    IEnumerator CycleSpritesEvery(UILabel[] sprites, float duration = 3f)

    {

        UILabel prevSpr = null;



        for (int i = 0; i < sprites.Length; i++)

        {

            // Destroy last sprite

            if (prevSpr)

                prevSpr.gameObject.SetActive(false);



            // SPAWN THE NEXT SPRITE

            sprites[i].gameObject.SetActive(true);

            yield return new WaitForSeconds(duration);

            prevSpr = sprites[i];

            // Setting i to -1 makes the increment restart at 0. For example, three labels cycle 0,
            // 1, 2, 0, and so on.
            if (i == sprites.Length - 1)

                i = -1;

        }

    }

}
