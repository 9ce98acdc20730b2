/*
 * Writes the current user's level into the label as "Level N" each time UpdateLevel is called.
 */
using UnityEngine;

public class UpdatePlayerLevel : MonoBehaviour {

    public UILabel levelText;

    public void UpdateLevel()
    {
        levelText.text = "Level " + GameManager.Instance.GetUser().level.ToString();
    }

}
