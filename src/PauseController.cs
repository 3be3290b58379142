/*
 * Runs the pause menu. Show freezes scaled time, fades sfx to 0, shows the cursor and activates
 * the menu. Hide fades sfx back to 1 and plays "PauseOff". DidShow and DidHide finish each
 * transition, and DidHide restores the time scale and deactivates the menu. canPressPauseKey
 * blocks PauseKeyDown from Show until DidShow and from Hide until DidHide, so two toggles cannot
 * overlap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using UnityEngine.EventSystems;

public class PauseController : MonoBehaviour {

	public Image blurImage;
	public bool updateBlur;
	public Color blurTintColor;
	public float blurSize;
	public float blurVibrancy;

	public Animator anim;

	public Button defaultButton;
	public EventSystem eventSystem;

	Material blurMaterial;

	[HideInInspector]
	public LevelController level;

	public GraphicRaycaster raycaster;
	public GraphicRaycaster guiRaycaster;

	bool disabledBlur = false;
	bool canPressPauseKey = true;

	void Awake () {
		disabledBlur = LevelController.DisabledBlur();
		if (disabledBlur) {
			blurImage.material = null;
		}
		else {
			blurMaterial = blurImage.material;
		}
	}

	void Update () {
		if (updateBlur) {
			UpdateBlur();
		}
	}

	void UpdateBlur () {
		if (disabledBlur) {
			// With no blur material, a near-black tint stands in; its alpha is 1.7 times the tint
			// alpha, e.g. 0.4 gives 0.68.
			blurImage.color = new Color(0.05f, 0.05f, 0.05f, blurTintColor.a * 1.7f);
			return;
		}
		blurMaterial.SetFloat("_Size", blurSize);
		blurMaterial.SetFloat("_Vibrancy", blurVibrancy);
		blurMaterial.SetColor("_TintColor", blurTintColor);
	}

	public void Show() {
		level.FadeSfxVolume(0f, false);
		Time.timeScale = 0;
		canPressPauseKey = false;
		// Both raycasters stay off during the transition; DidShow turns the menu raycaster back
		// on.
		raycaster.enabled = false;
		guiRaycaster.enabled = false;

		Cursor.visible = true;

		gameObject.SetActive(true);

		UpdateBlur();

		eventSystem.SetSelectedGameObject(defaultButton.gameObject);
	}

	public void Hide() {
		level.FadeSfxVolume(1f, false);
		raycaster.enabled = false;
		canPressPauseKey = false;
		Cursor.visible = false;
		anim.Play("PauseOff");
	}

	public void DidHide() {
		guiRaycaster.enabled = true;

		gameObject.SetActive(false);
		canPressPauseKey = true;
		Time.timeScale = 1;
	}

	public void DidShow() {
		canPressPauseKey = true;
		raycaster.enabled = true;
	}

	public void OnResumePressed() {
		MusicSingleton.Instance.PlayClickSound();
		Hide();
	}

	public void OnRestartPressed() {
		MusicSingleton.Instance.PlayClickSound();
		raycaster.enabled = false;
		canPressPauseKey = false;
		// Freezes every Animator under the menu raycaster's object before control passes to the
		// level.
		EnableAllAnimators(false);
		level.RestartLevel();
	}

	public void OnExitPressed() {
		MusicSingleton.Instance.PlayClickSound();
		raycaster.enabled = false;
		canPressPauseKey = false;
		EnableAllAnimators(false);
		level.ExitToMenu();
	}

	void EnableAllAnimators(bool enable) {
		Animator[] anims = raycaster.gameObject.GetComponentsInChildren<Animator>();
		for (int i = 0; i < anims.Length; i++) {
			anims[i].enabled = enable;
		}
	}

	public void PauseKeyDown() {
		if (!canPressPauseKey) {
			return;
		}

		if (gameObject.activeSelf) {
			Hide();
		}
		else {
			Show();
		}
	}
}
