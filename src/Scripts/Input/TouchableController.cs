/*
 * Turns the first touch, or mouse presses on this object's collider, into start, drag and end
 * events and forwards each event to every registered ITouchable in registration order. Positions
 * are converted to fractions of the screen size. TouchStart records the origin, and later drag and
 * end deltas are measured from that origin, so each delta is relative to the most recent start.
 */
using System.Collections.Generic;
using UnityEngine;


public class TouchableController : MonoBehaviour {
	

    /// <summary>
    /// Normalized position of the latest start. It stays at zero until the first start.
    /// </summary>
    Vector2 touchOrigin;
    
    List<ITouchable> touchables = new List<ITouchable>();
	
	

	void Start () {
		
	}
	
	void Update () {

        if (Input.touchCount > 0)
        {
            var touch = Input.touches[0];

            // Only touch 0 is read. Moved and Stationary phases both count as a drag, so drag
            // events go out on every frame the finger is down.
            if (touch.phase == TouchPhase.Began)
            {
                TouchStart(touch.position);
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                TouchEnd(touch.position);
            }
            else
            {
                TouchDrag(touch.position);
            }
        }
    }
	
    void OnMouseDrag()
    {
        TouchDrag(Input.mousePosition);
    }

    void OnMouseDown()
    {
        TouchStart(Input.mousePosition);
    }

    void OnMouseUp()
    {
        TouchEnd(Input.mousePosition);
    }

    /// <summary>
    /// Divides by the screen size in pixels, so (960, 540) on a 1920×1080 screen gives (0.5, 0.5).
    /// Deltas use the same screen fractions.
    /// </summary>
    Vector2 ScreenToNormal(Vector2 v)
    {
        return new Vector2(v.x / Screen.width, v.y / Screen.height);
    }
	
    void TouchStart(Vector2 pos)
    {
        var p = ScreenToNormal(pos);
        touchOrigin = p;
        for (int i = 0; i < touchables.Count; i++)
            touchables[i].TouchStart(p);
    }

    void TouchEnd(Vector2 pos)
    {
        var p = ScreenToNormal(pos);
        var delta = p - touchOrigin;

        for (int i = 0; i < touchables.Count; i++)
            touchables[i].TouchEnd(p, delta);
    }

    void TouchDrag(Vector2 pos)
    {
        var p = ScreenToNormal(pos);
        var delta = p - touchOrigin;

        for (int i = 0; i < touchables.Count; i++)
            touchables[i].TouchDrag(p, delta);
    }
	
	public void Register(ITouchable touchable)
	{
		touchables.Add(touchable);
	}
	
	public void Unregister(ITouchable touchable)
	{
		touchables.Remove(touchable);
	}	
}
