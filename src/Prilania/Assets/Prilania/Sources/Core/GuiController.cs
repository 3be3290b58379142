/*
 * Drives the in-game counters, the floppy panel, the win and game-over messages and pause routing,
 * all through one Animator. Each counter keeps a desired value, set through its property, and a
 * current value, which is what its text last showed. UpdateIfNeeded rewrites the text and plays an
 * increment animation whenever the two differ. The *Finished methods and FloppyPanelShowed run it
 * again, so a value changed during an animation is caught up afterwards. The floppy panel is shown
 * through the floppyVisible animator flag and hidden 1.5 s after its last change. Once an ending
 * starts, pause input goes to the ending controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GuiController : MonoBehaviour {
	public Text infotronText;
	public Text floppyText;
	public Color positive;
	public Color negative;
	public PauseController pauseController;
	public EndingController endingController;
	public GameObject pauseButtonGameObject;
	public Text hintText;

	bool floppyIsVisible;
	Animator anim;
	private int infotronDesiredState;
	private int floppyDesiredState;

	private int infotronCurrentState;
	private int floppyCurrentState;
	private float timeWhenHideFloppy;
	private bool runningFloppyPanelDelayed;
	private bool disablePauseDueEnding;

	public int infotrons {
		get { return infotronDesiredState; }
		set { infotronDesiredState = value; UpdateIfNeeded(); }
	}

	public int floppies {
		get { return floppyDesiredState; }
		set { floppyDesiredState = value; UpdateIfNeeded(); }
	}

	void Start() {
		anim = GetComponent<Animator>();
	}

	public void InfotronIncrementFinished() {
		UpdateIfNeeded();
	}

	public void FloppyIncrementFinished() {
		UpdateIfNeeded();
	}

	public void FloppyPanelShowed() {
		floppyIsVisible = true;
		UpdateIfNeeded();
	}

	public void SetFloppyVisible(bool visible) {
		// If the animator already shows the panel, it counts as visible at once. Otherwise
		// floppyIsVisible waits for FloppyPanelShowed.
		if (visible && anim.GetBool("floppyVisible")) floppyIsVisible = true;
		anim.SetBool("floppyVisible", visible);
		if (visible) HideFloppyPanelDelayed();
		if (!visible) floppyIsVisible = false;
	}

	public void UpdateIfNeeded() {
		if (infotronCurrentState != infotronDesiredState) {
			SetInfotronText();
			anim.Play("InfotronIncrement");
		}
		if (floppyCurrentState != floppyDesiredState) {
			// While the panel is hidden, this only asks for it to be shown. The count is drawn and
			// animated once FloppyPanelShowed runs UpdateIfNeeded again.
			if (floppyIsVisible) {
				SetFloppyText();
				anim.Play("FloppyIncrement");
				HideFloppyPanelDelayed();
			} else {
				SetFloppyVisible(true);
			}

		}
	}

	private void HideFloppyPanelDelayed() {
		// Each call moves the hide deadline to 1.5 s from now. Only one polling coroutine runs at
		// a time, checking every 0.1 s, so repeated changes lengthen the wait instead of stacking
		// hides. The text is also refreshed 0.2 s later.
		timeWhenHideFloppy = Time.time + 1.5f;
		if (!runningFloppyPanelDelayed) StartCoroutine(HideFloppyPanelDelayedCoroutine());
		StartCoroutine(SetFloppyTextDelayedCoroutine(0.2f));
	}

	IEnumerator HideFloppyPanelDelayedCoroutine() {
		runningFloppyPanelDelayed = true;
		while (timeWhenHideFloppy > Time.time) {
			yield return new WaitForSeconds(0.1f);
		}
		runningFloppyPanelDelayed = false;
		if (anim.GetBool("floppyVisible")) SetFloppyVisible(false);
	}

	IEnumerator SetFloppyTextDelayedCoroutine(float delay) {
		yield return new WaitForSeconds(delay);
		SetFloppyText();
	}

	void SetInfotronText() {
		infotronText.text = infotronDesiredState.ToString("000");
		infotronCurrentState = infotronDesiredState;
		if (infotronDesiredState == 0) infotronText.color = negative;
		else infotronText.color = positive;
	}

	void SetFloppyText() {
		floppyText.text = floppyDesiredState.ToString("000");
		floppyCurrentState = floppyDesiredState;
		// The colours are the reverse of the infotron counter: zero floppies gets the positive
		// colour, while zero infotrons gets the negative one.
		if (floppyDesiredState == 0) floppyText.color = positive;
		else floppyText.color = negative;
	}

	/// <summary>
	/// Both texts are written straight away, so the current values equal the desired ones and the
	/// next UpdateIfNeeded plays no increment animation.
	/// </summary>
	public void Init(LevelController level, int infotrons, int floppies) {
		pauseController.level = level;
		endingController.level = level;
		this.infotronDesiredState = infotrons;
		this.floppyDesiredState = floppies;
		SetInfotronText();
		SetFloppyText();
	}

	public void OnPausePressed() {
		// Once WinMessageDidHide or the game-over delay has set the flag, the on-screen button
		// does nothing, while PauseKeyDown sends the key to the ending controller.
		if (!disablePauseDueEnding) {
			MusicSingleton.Instance.PlayClickSound();
			PauseKeyDown();
		}
	}

	public void PauseKeyDown() {
		if (!disablePauseDueEnding) pauseController.PauseKeyDown();
		else endingController.PauseKeyDown();
	}

	public void ShowWinMessage() {
		anim.Play("WinIn");
	}

	public void HideWinMessage() {
		anim.Play("WinOut");
	}

	public void WinMessageDidHide() {
		disablePauseDueEnding = true;
		endingController.ShowWinDialog();
	}

	public void ShowGameOver() {
		StartCoroutine(GameOverCoroutine());
	}

	IEnumerator GameOverCoroutine() {
		// The game-over dialog, and the switch of pause input to it, come 1 s after the call.
		yield return new WaitForSeconds(1f);
		disablePauseDueEnding = true;
		endingController.ShowGameOverDialog();
	}

	public void ShowHint(string text) {
		hintText.text = text;
		anim.Play("HintAnimation");
	}

}
