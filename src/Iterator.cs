/// <summary>
/// Counter starting at zero: Next returns the value and then adds one, and Skip first adds skipBy,
/// so Skip(2) from 0 returns 2 and leaves 3.
/// </summary>
public class Iterator
{
    private int currentValue;

    public int Next()
    {
        return currentValue++ ;
    }

    public int GetIndex()
    {
        return currentValue;
    }

    public int Skip(int skipBy)
    {
        currentValue += skipBy;
        return currentValue++;
    }
}
