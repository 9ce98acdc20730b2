// Stand-in for the Facebook SDK (Facebook.Unity): access token, result objects and the types the linked declarations miss.
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public interface IPayResult : IResult
	{
	}

	public interface IFacebookCallbackHandler
	{
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions;
			LastRefresh = lastRefresh;
		}

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public DateTime ExpirationTime { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		public DateTime? LastRefresh { get; private set; }
	}

	public static class AppEventName
	{
		public const string AchievedLevel = "fb_mobile_level_achieved";
		public const string InitiatedCheckout = "fb_mobile_initiated_checkout";
		public const string Rated = "fb_mobile_rate";
	}

	/// <summary>One result type for every call; ToString gives a description, RawResult the JSON.</summary>
	internal class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IPayResult
	{
		IDictionary<string, object> dict;

		public FacebookResult(object raw, string error = null, bool cancelled = false)
		{
			RawResult = raw as string ?? Json.Serialize(raw);
			Error = error;
			Cancelled = cancelled;
		}

		public string Error { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
		public AccessToken AccessToken { get; internal set; }
		public string RequestID { get; internal set; }
		public IEnumerable<string> To { get; internal set; }
		public IList<object> ResultList { get { return Json.Deserialize(RawResult) as IList<object>; } }
		/// <summary>
		/// This is always null, while the SDK's graph result holds the downloaded image for a
		/// picture request.
		/// </summary>
		public UnityEngine.Texture2D Texture { get { return null; } }

		public IDictionary<string, object> ResultDictionary {
			get {
				if (dict == null)
					dict = Json.Deserialize(RawResult) as Dictionary<string, object>;
				return dict;
			}
		}

		public override string ToString()
		{
			return string.Format("[FacebookResult: Error={0}, Cancelled={1}, RawResult={2}]", Error, Cancelled, RawResult);
		}
	}
}
