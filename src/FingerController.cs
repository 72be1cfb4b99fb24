/*
 * Moves a UI element back and forth between its starting anchored position and a point a quarter
 * of the way toward the given center. It switches every GapTime seconds until the coroutine is
 * stopped.
 */
using UnityEngine;
using System.Collections;

public class FingerController : MonoBehaviour 
{
    public float GapTime = 0.5f;

    public void StartAnimation(Vector2 center)
    {
        StartCoroutine(Animation(center));
    }

    IEnumerator Animation(Vector2 center)
    {
        RectTransform transform = GetComponent<RectTransform>();
        Vector2 newCenter = Vector2.Lerp(transform.anchoredPosition, center, 0.25f);
        Vector2[] pos = {newCenter, transform.anchoredPosition};
        
        int index = 0;
        while(true)
        {
            transform.anchoredPosition = pos[index++ % 2];
            yield return new WaitForSeconds(GapTime);
        }
    }
}
