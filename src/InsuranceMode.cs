/// <summary>
/// Insurance kind of InsuranceUserDetails.iis; GAME and TIME match Constants.GAME_BASED_INSURANCE and
/// TIME_BASED_INSURANCE.
/// </summary>
public enum InsuranceMode
{
	NONE = 0,
	GAME = Constants.GAME_BASED_INSURANCE,
	TIME = Constants.TIME_BASED_INSURANCE
}
