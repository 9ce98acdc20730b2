/// <summary>
/// Holds one card as an integer suit and an integer value.
/// </summary>
public class CardStructure
{
	public int Suit;
    public int Value;
}
