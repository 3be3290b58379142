/*
 * Shows the static message in this object's Text every frame, so any code can display text by
 * setting LogUI.message.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogUI : MonoBehaviour
{
	public Text field;
	public static string message;

	void Start()
	{
		field = GetComponent<Text>();
	}

	void Update()
	{
		field.text = message;
	}
}
