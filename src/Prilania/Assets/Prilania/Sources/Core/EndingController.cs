/*
 * Shows the end-of-level dialogs and routes their buttons. ShowWinDialog fills the texts from
 * level.stats and shows the first stats.stars star objects. Every button, and the pause key, goes
 * through Choose, so only the first choice acts. Next also sets
 * MenuController.scheduleLevelScrollDir to 1 before returning to the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingController : MonoBehaviour {
	[HideInInspector] public LevelController level;
	public GameObject winDialog;
	public GameObject gameOverDialog;
	public Text timeText;
	public Text infotronsText;
	public Text floppiesText;
	public Text scissorsText;
	public Text electronsText;
	public WinningStar[] stars;

	bool chosen;

	public void ShowWinDialog() {
		var stats = level.stats;
		var t = stats.elapsed;
		// Hours, minutes and seconds, two digits each: e.g. 65 seconds shows 00:01:05.
		// TimeSpan.Hours stays below 24, so whole days are dropped.
		timeText.text = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
		infotronsText.text = stats.infotrons.ToString();
		floppiesText.text = stats.floppies.ToString();
		scissorsText.text = stats.scissors.ToString();
		electronsText.text = stats.electrons.ToString();
		for (int i = 0; i < stars.Length; i++) {
			// E.g. with 2 stars earned and three star objects, the first two are shown and the
			// third is hidden.
			stars[i].gameObject.SetActive(i < stats.stars);
		}
		Show(winDialog);
	}

	public void ShowGameOverDialog() {
		Show(gameOverDialog);
	}

	void Show(GameObject dialog) {
		dialog.SetActive(true);
		// The cursor is made visible so the dialog's buttons can be clicked.
		Cursor.visible = true;
	}

	public void PauseKeyDown() {
		if (Choose(false)) level.ExitToMenu();
	}

	public void OnNextPressed() {
		if (!Choose(true)) return;
		MenuController.scheduleLevelScrollDir = 1;
		level.ExitToMenu();
	}

	public void OnRestartPressed() {
		if (Choose(true)) level.RestartLevel();
	}

	public void OnMenuPressed() {
		if (Choose(true)) level.ExitToMenu();
	}

	// The dialog's choice is taken once: the scene fades out after it.
	bool Choose(bool click) {
		if (chosen) return false;
		chosen = true;
		// Only button presses play the click sound; the pause key exits silently.
		if (click) MusicSingleton.Instance.PlayClickSound();
		return true;
	}
}
