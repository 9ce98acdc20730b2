using UnityEngine;
using LitJson;

public partial class AndroidPaymentsManager : DevicePaymentsManager 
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
