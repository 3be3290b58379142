/*
 * Plays the play button's Pressed and Normal animator triggers and forwards clicks to
 * MenuController.PressPlayButton. StartPressing clears cancelClick and CancelPress sets it, so a
 * press that turns into a drag, or that the menu cancels, does not start the level.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler
{
	public Animator animator;

	public MenuController menuController;

	bool cancelClick;

	// Use this for initialization
	void Start()
	{

	}

	public void OnPointerDown(PointerEventData eventData)
	{
		StartPressing();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		animator.SetTrigger("Normal");
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (cancelClick)
		{
			return;
		}
		menuController.PressPlayButton();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		CancelPress();
	}

	public void CancelPress()
	{
		cancelClick = true;
		animator.SetTrigger("Normal");
	}

	public void StartPressing()
	{
		cancelClick = false;
		animator.SetTrigger("Pressed");
	}

	public void OnDrag(PointerEventData eventData)
	{

	}
}
