/*
 * Fills one purchasable insurance item. Load chooses game or hour wording by type, using the
 * singular for a count of 1 or 0, and formats the price and the refund percentage. It keeps the
 * cost and product id, which the dialog's click handler reads to start the purchase.
 */
using UnityEngine;

public class InsuranceItemController : MonoBehaviour 
{
	//NGUI WIDGETS REFERENCES
	public UILabel insuredGamesText;
	public UILabel price;
	public UILabel insuredPrecentText;
	public UILabel gamesValidText;

	private string HEADING_SKELETON_GAMES = "Insurance for " + "{0}" + " games!";
	private string HEADING_SKELETON_GAMES_ONE = "Insurance for " + "{0}" + " game!";
	private string HEADING_SKELETON_TIME = "Insurance for " + "{0}" + " hours !";
	private string HEADING_SKELETON_TIME_ONE = "Insurance for " + "{0}" + " hour !";
	private string INSURED_PERCENT_SKELETON = "Get " + "{0}" + "% chips back when you lose.";
	private string VALID_GAMES_SKELETON = "Valid for " + "{0}" + " games";
	private string VALID_GAMES_SKELETON_ONE = "Valid for " + "{0}" + " game";
	private string VALID_TIME_SKELETON = "Valid for " + "{0}" + " hours";
	private string VALID_TIME_SKELETON_ONE = "Valid for " + "{0}" + " hour";

	public const int INSURANCE_GAME_BASED = 0;
	public const int INSURANCE_TIME_BASED = 1;

	public string packageName;
	public double insuranceCost;

	//Setting up the insurance option loading
	public void Load(ulong ig, double cost, double ip, int type, string product_id)
	{
		// Any other type leaves the heading and validity labels unchanged, but the price,
		// percentage and package are still set.
		if(type == INSURANCE_GAME_BASED)
		{
			if(ig > 1)
			{
				insuredGamesText.text = string.Format(HEADING_SKELETON_GAMES, ig);
				gamesValidText.text = string.Format(VALID_GAMES_SKELETON, ig);
			}
			else
			{
				insuredGamesText.text = string.Format(HEADING_SKELETON_GAMES_ONE, ig);
				gamesValidText.text = string.Format(VALID_GAMES_SKELETON_ONE, ig);
			}
		}
		else if (type == INSURANCE_TIME_BASED)
		{
			if(ig > 1)
			{
				insuredGamesText.text = string.Format(HEADING_SKELETON_TIME, ig);
				gamesValidText.text = string.Format(VALID_TIME_SKELETON, ig);
			}
			else
			{
				insuredGamesText.text = string.Format(HEADING_SKELETON_TIME_ONE, ig);
				gamesValidText.text = string.Format(VALID_TIME_SKELETON_ONE, ig);
			}
		}
		insuranceCost = cost;
		price.text = "Rs. " + cost;
		// ip is a fraction, so 0.25 shows as 25%.
		insuredPrecentText.text = string.Format(INSURED_PERCENT_SKELETON, ip*100);
		packageName = product_id;
		
	}
}
