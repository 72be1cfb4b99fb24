/*
 * Callback that receives whether the Unity view is shown.
 */
namespace Facebook.Unity {
  public delegate void HideUnityDelegate(bool isUnityShown);
}
