/*
 * Native ad callback types, including a validation callback that reports success as a bool; the
 * internal variants put an int uniqueId first.
 */
namespace AudienceNetwork {
  public delegate void FBNativeAdBridgeCallback();
  public delegate void FBNativeAdBridgeErrorCallback(string error);
  public delegate void FBNativeAdHandlerValidationCallback(bool success);

  internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
  internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
}
