/*
 * Three HTTP verbs; GET is the default value.
 */
namespace Facebook.Unity {
  public enum HttpMethod {
    GET,
    POST,
    DELETE,
  }
}
