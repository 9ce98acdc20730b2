/*
 * Declares the contracts of the Facebook Unity SDK: the result interfaces passed to callbacks,
 * delegates for init, result and Unity-visibility callbacks, and small enums for platform, HTTP
 * verb, share mode and request action. Each specific result interface extends IResult, so any
 * handler can read Error, Cancelled and the raw or parsed payload whichever call produced it. The
 * internal mobile and Android interfaces describe a native bridge where completions arrive as
 * string messages and static Java methods are invoked by name. A separate namespace holds tween
 * enums where -1, 0 and 1 mean reverse, neutral and forward.
 */
namespace Facebook.Unity {
  /// <summary>
  /// The constraint T : IResult lets one delegate type serve every result interface declared here.
  /// </summary>
  public delegate void FacebookDelegate<T>(T result) where T : IResult;
  public enum FacebookUnityPlatform {
    Unknown = 0,
    Android = 1,
    IOS = 2,
    WebGL = 3,
    WebPlayer = 4,
  }
  public delegate void HideUnityDelegate(bool isUnityShown);
  public enum HttpMethod {
    GET = 0,
    POST = 1,
    DELETE = 2,
  }
  public interface IAccessTokenRefreshResult : IResult {
    AccessToken AccessToken { get; }
  }
  public interface IAppLinkResult : IResult {
    string Url { get; }
    string TargetUrl { get; }
    string Ref { get; }
    System.Collections.Generic.IDictionary<string, object> Extras { get; }
  }
  public interface IAppRequestResult : IResult {
    string RequestID { get; }
    System.Collections.Generic.IEnumerable<string> To { get; }
  }
  public interface IGraphResult : IResult {
    System.Collections.Generic.IList<object> ResultList { get; }
    UnityEngine.Texture2D Texture { get; }
  }
  public interface IGroupCreateResult : IResult {
    string GroupId { get; }
  }
  internal interface IInternalResult : IResult {
    string CallbackId { get; }
  }
  public interface ILoginResult : IResult {
    AccessToken AccessToken { get; }
  }
  public interface IResult {
    string Error { get; }
    System.Collections.Generic.IDictionary<string, object> ResultDictionary { get; }
    string RawResult { get; }
    bool Cancelled { get; }
  }
  public interface IShareResult : IResult {
    string PostId { get; }
  }
  public delegate void InitDelegate();
  public enum OGActionType {
    SEND = 0,
    ASKFOR = 1,
    TURN = 2,
  }
  public enum ShareDialogMode {
    AUTOMATIC = 0,
    NATIVE = 1,
    WEB = 2,
    FEED = 3,
  }
}

namespace Facebook.Unity.Mobile {
  internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler {
    void OnAppInviteComplete(string message);
    void OnFetchDeferredAppLinkComplete(string message);
    void OnRefreshCurrentAccessTokenComplete(string message);
  }
}

namespace Facebook.Unity.Mobile.Android {
  internal interface IAndroidJavaClass {
    /// <summary>
    /// The generic overload returns the Java method's result, while the params overload returns
    /// nothing.
    /// </summary>
    T CallStatic<T>(string methodName);
    void CallStatic(string methodName, params object[] args);
  }
}

namespace AnimationOrTween {
  public enum Direction {
    Reverse = -1,
    Toggle = 0,
    Forward = 1,
  }
  public enum DisableCondition {
    DisableAfterReverse = -1,
    DoNotDisable = 0,
    DisableAfterForward = 1,
  }
  public enum EnableCondition {
    DoNothing = 0,
    EnableThenPlay = 1,
    IgnoreDisabledState = 2,
  }
}
