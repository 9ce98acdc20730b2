// Stand-in for the classes Unity IAP's receipt obfuscator generates: no store keys here, the validator stand-in needs none.
using System.Text;

public class GooglePlayTangle
{
	public static byte[] Data()
	{
		return Encoding.ASCII.GetBytes("stand-in: no Google Play public key");
	}
}

public class AppleTangle
{
	public static byte[] Data()
	{
		return Encoding.ASCII.GetBytes("stand-in: no Apple root certificate");
	}
}
