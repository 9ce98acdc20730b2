using UnityEngine;

#if UNITY_IOS
using NotificationServices = UnityEngine.iOS.NotificationServices;
using LocalNotification = UnityEngine.iOS.LocalNotification;
using NotificationType = UnityEngine.iOS.NotificationType;
#endif

public class PushNotificationsIOS : MonoBehaviour {

}
