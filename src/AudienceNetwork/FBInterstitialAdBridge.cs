/*
 * Interstitial ad callback types; the internal variants add an int uniqueId before any error
 * string.
 */
namespace AudienceNetwork {
  public delegate void FBInterstitialAdBridgeCallback();
  public delegate void FBInterstitialAdBridgeErrorCallback(string error);

  internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
  internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
}
