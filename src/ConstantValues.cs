public class ConstantValues
{
	// card count of the four-card best-hand layout
	public const int BEST_HAND_EVER_INIT_COUNT_4_CARDS = 4;
}
