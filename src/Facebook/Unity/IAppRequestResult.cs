/*
 * App request result: a request id and the To list of strings.
 */
using System.Collections.Generic;

namespace Facebook.Unity {
  public interface IAppRequestResult : IResult {
    string RequestID { get; }

    IEnumerable<string> To { get; }
  }
}
