/*
 * Internal ad settings contract: add test device ids, set a URL prefix.
 */
namespace AudienceNetwork {
  internal interface IAdSettingsBridge {
    void addTestDevice(string deviceID);

    void setUrlPrefix(string urlPrefix);
  }
}
