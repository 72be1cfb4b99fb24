/*
 * Ad view callback types: the public ones take nothing or an error string, and the internal ones
 * also take an int uniqueId.
 */
using UnityEngine;

namespace AudienceNetwork {
  public delegate void FBAdViewBridgeCallback();
  public delegate void FBAdViewBridgeErrorCallback(string error);

  internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
  internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
}
