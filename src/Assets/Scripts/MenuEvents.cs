/*
 * Forwards ScoreInFinished and ScoreOutFinished calls to the scene's MenuController, which it
 * finds at Start.
 */
using UnityEngine;

public class MenuEvents : MonoBehaviour
{
	MenuController menuController;

	// Use this for initialization
	void Start()
	{
		menuController = FindObjectOfType<MenuController>();
	}

	public void ScoreInFinished()
	{
		menuController.ScoreInFinished();
	}

	public void ScoreOutFinished()
	{
		menuController.ScoreOutFinished();
	}
}
