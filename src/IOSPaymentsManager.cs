using UnityEngine;


public class IOSPaymentsManager : DevicePaymentsManager 
{
	/// <summary>
	/// Adds nothing to the DevicePaymentsManager base.
	/// </summary>
	public IOSPaymentsManager()
	{
	}
}
