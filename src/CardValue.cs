/// <summary>
/// Numeric ranks for the face cards and ace; ace is 1, not 14.
/// </summary>
public class CardValue
{
	public const uint CARD_JACK = 11;
	public const uint CARD_QUEEN = 12;
	public const uint CARD_KING = 13;
	public const uint CARD_ACE = 1;
}
