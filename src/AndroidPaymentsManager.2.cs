using UnityEngine;
using LitJson;

public class AndroidPaymentsManager : DevicePaymentsManager 
{	
	public AndroidPaymentsManager()
	{
		#if UNITY_IOS
		isAndroid = false;
		#elif UNITY_ANDROID
		isAndroid = true;
		#endif	
	}
}
