using UnityEngine;

public interface ITouchable {
	void TouchStart(Vector2 pos);
	void TouchDrag(Vector2 pos, Vector2 delta);
	void TouchEnd(Vector2 pos, Vector2 delta);
}
