/*
 * Rescales this object uniformly whenever the screen size changes, in edit mode too: portrait uses
 * minScale, landscape minScale * aspect * factor but never less; at 1920x1080 with minScale 1 and
 * factor 0.5 that gives 0.89, so 1 is kept.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenAspectScale : MonoBehaviour
{
    int lastHeight;
    int lastWidth;
    public float minScale;
    public float factor;
    #region Monobehaviour Functions
    void Update()
    {
        if (lastHeight != Screen.height || lastWidth != Screen.width)
        {
            lastHeight = Screen.height;
            lastWidth = Screen.width;

            float aspectRatio = (float)Screen.width / Screen.height;

            float scale = minScale;

            if (aspectRatio > 1.0f)
            {
                scale = Mathf.Max(minScale, minScale * aspectRatio * factor);
            }

            this.transform.localScale = Vector3.one * scale;
        }
    }
    #endregion
}
