/*
 * App link result exposing two URLs, a ref string and extra key-value data.
 */
using System.Collections.Generic;

namespace Facebook.Unity {
  public interface IAppLinkResult : IResult {
    string Url { get; }

    string TargetUrl { get; }

    string Ref { get; }

    IDictionary<string, object> Extras { get; }
  }
}
