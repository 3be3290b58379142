/*
 * Runs the level-select menu by sliding two reused board instances (the current board and a
 * temporary neighbour) according to a float stage in [-1, 1], which touch drags, arrow keys and
 * scroll coroutines move. UpdateToStage turns stage into poses for both boards' slide clips, the
 * canvas slide clip and the displayed level. SwapIfNecessary and Swap exchange the boards when
 * stage passes a threshold, shifting stage by one so the picture stays continuous. Lock, best-time
 * and star data come from persisted progress loaded in Awake. Pressing play on an unlocked level
 * fades out and loads the game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour, ITouchable
{
    public SharedPrefabs prefabs;
	public Camera backgroundCamera;
	[HideInInspector]
	public static int selectedLevel = 1;
	[HideInInspector]
	public static int scheduleLevelScrollDir = 0;

	private int levelCount;
	public Text levelNameText;
	public Text levelNumberText;
	public Animator canvasAnimator;
	public Text timerText;
	public Image[] stars;

	private BoardDescriptor currentBoard;
	private BoardDescriptor temporaryBoard;


	/// <summary>
	/// Speed multiplier for repeated arrow scrolling, grown by 1.25 per repeat up to 5 and reset to
	/// 1 once the key is released.
	/// </summary>
	private float scrollSpeedFactor = 1;
	/// <summary>
	/// Slide position: 0 is centred on currentBoard, +1 fully on the next level, -1 fully on the
	/// previous one.
	/// </summary>
	private float stage = 0;
	/// <summary>
	/// Drags are measured from this value, and Swap shifts it together with stage so an ongoing
	/// drag stays consistent after boards exchange.
	/// </summary>
	private float stageOnStart;

	private int slideOutHash;
	private int slideInHash;
	private int canvasSlideOutHash;
	private int canvasSlideInHash;


	private LevelPersistentData[] persistLevels;
	/// <summary>
	/// One instantiated board plus the level it shows; boardTouchable and lockTouchable are its
	/// Board-type and Lock-type children, and one of them is active depending on unlock state.
	/// </summary>
	private class BoardDescriptor
	{
		public int level;
		public GameObject gameObject;
		public Animator animator;
		public TouchableBoard[] touchable;
		public TouchableBoard boardTouchable;
		public TouchableBoard lockTouchable;
	}
	public LevelBuilder levelBuilder;
	public FadingController fading;
	public GameObject starsGroup;
	public GameObject timerGroup;
	public GameObject lockPanelGroup;
	public GameObject playButtonGroup;
	public Color lockedTextColor;
	Color levelNameTextColor;
	Color levelNumberTextColor;
	public EventSystem eventSystem;
	public Collider2D touchCollider;
	public PlayButton playButton;
	private static bool firstLoad = true;
	private bool isTV;
	private bool isMobile;

	[Header("Audio Icons")]
	public Sprite speakerOn;
	public Sprite speakerOff;
	public Sprite musicOn;
	public Sprite musicOff;

	public Image musicButtonImage;
	public Image sfxButtonImage;

	public Button musicButton;
	public Button sfxButton;

	/// <summary>
	/// Set while JoystickButton14 holds the play button down; releasing the button presses play,
	/// while dragging more than 0.1 from the touch start cancels it.
	/// </summary>
	bool watchTouchRelease;
	/// <summary>
	/// Drag target that Update eases stage towards.
	/// </summary>
	float targetSmoothStage;
	/// <summary>
	/// Stage as Update left it; a different value next frame means stage was moved elsewhere, and
	/// that value becomes the new target.
	/// </summary>
	float prevSmoothStage;
	bool submited = false;


	/// <summary>
	/// Arrow key of the last scroll; finding it still held on the next scroll counts as a repeat
	/// and speeds scrolling up.
	/// </summary>
	KeyCode lastScrollKey;
	/// <summary>
	/// Runs once before the class is first used: on Android with fewer than 4 processors, or with a
	/// longer screen side of at least 1920 pixels, the resolution is halved, e.g. 2560x1440 becomes
	/// 1280x720.
	/// </summary>
	static MenuController()
	{
		bool android = false;
		bool lowEndDevice = false;

		if (Application.platform == RuntimePlatform.Android)
		{
			android = true;
		}

		if (Application.platform == RuntimePlatform.Android && SystemInfo.processorCount < 4)
		{
			lowEndDevice = true;
		}

		int maxRes = Mathf.Max(Screen.width, Screen.height);

		if (lowEndDevice || (android && maxRes >= 1920))
		{
			Screen.SetResolution(Screen.width / 2, Screen.height / 2, true);
		}
	}


	/// <summary>
	/// Start reads persistLevels, so progress must be loaded here first, sized to the number of
	/// levels the builder holds.
	/// </summary>
	void Awake()
	{
		isMobile = true;
		isTV = false;
		
		levelCount = levelBuilder.levels.Length;

		PersistentData persistentData = PersistentData.Load(levelCount);
		persistLevels = persistentData.levels;

		Application.targetFrameRate = 60;
	}

	// Use this for initialization
	void Start()
	{
		if (firstLoad)
		{
			firstLoad = false;

			// load first unfinished level
			for (int i = 0; i < persistLevels.Length; i += 1)
			{
				if (!persistLevels[i].finished && persistLevels[i].unlocked)
				{
					selectedLevel = i + 1;
					break;
				}
			}
		}


		// Starting both at the selected level keeps UpdateToStage from reporting a level change
		// before the user scrolls.
		scoreForLevel = selectedLevel;
		showedLevel = selectedLevel;


		Cursor.visible = true;

		Time.timeScale = 1;


		InitBackground();

		GetComponent<TouchableController>().Register(this);


		levelNameTextColor = levelNameText.color;
		levelNumberTextColor = levelNumberText.color;


		// Only two boards exist for all levels; the temporary one stays hidden until stage leaves
		// 0.
		currentBoard = CreateBoard();
		temporaryBoard = CreateBoard();

		currentBoard.level = selectedLevel;

		BoardDescriptorLevelUpdated(currentBoard);

		temporaryBoard.gameObject.SetActive(false);

		// Fills the score panel directly and plays ScoreIn; firstSwoop starts at -1, so this first
		// call plays no swoop.
		ScoreOutFinished();
		UpdateToStage();
		UpdateShowedLevelText();

		fading.FadeIn(null, true);
		GameController.InitVolumeSettings();
		UpdateVolumeSprites();

		// The long swoop plays only if the target level exists; AnimateScroll itself exits without
		// moving for an invalid target.
		if (MenuController.scheduleLevelScrollDir != 0)
		{
			if (IsLevelValid(currentBoard.level + MenuController.scheduleLevelScrollDir))
			{
				MusicSingleton.Instance.menuAudio.PlayOneShot(prefabs.longSwoopClip, 1);
			}

			StartCoroutine(AnimateScroll(MenuController.scheduleLevelScrollDir, 0.4f, 1));
			MenuController.scheduleLevelScrollDir = 0;
			// Silences the swoop of the next score change, since the long swoop already
			// accompanies the scheduled scroll.
			firstSwoop--;
		}


		// Unmute music
		if (MusicSingleton.Instance.musicFader.targetVolume == 0 && GameController.musicVolume > 0)
		{
			if (!MusicSingleton.Instance.musicAudio.isPlaying)
			{
				MusicSingleton.Instance.musicAudio.Play();
			}
			// The music setting is on but the fader was left at 0, so playback is restarted if
			// needed and faded up over 2 seconds.
			MusicSingleton.Instance.musicFader.targetVolume = 1;
			StartCoroutine(MusicSingleton.Instance.musicFader.Fade(2));
		}
	}

	void OnDestroy()
	{
		// Pairs with the Register call in Start.
		GetComponent<TouchableController>().Unregister(this);
	}

	/// <summary>
	/// Regenerates every LowPolyMesh2 in the scene with grid spacing 1 and the shared circuit-trail
	/// prefab.
	/// </summary>
	void InitBackground()
	{
		LowPolyMesh2[] meshes = FindObjectsOfType<LowPolyMesh2>();

		foreach (LowPolyMesh2 mesh in meshes)
		{
			mesh.gridSpacing = 1;
			mesh.circuitTrailPrefab = prefabs.circuitTrail;
			mesh.Generate();
		}
	}

	/// <summary>
	/// Animator speed is set to 0 so the slide clips never advance by themselves; UpdateToStage
	/// poses them through Play with a normalized time.
	/// </summary>
	BoardDescriptor CreateBoard()
	{
		var boardDesc = new BoardDescriptor();

		boardDesc.gameObject = Instantiate(prefabs.touchableBoard, Vector3.zero, Quaternion.identity, this.transform);
		boardDesc.animator = boardDesc.gameObject.GetComponentInChildren<Animator>();
		boardDesc.touchable = boardDesc.gameObject.GetComponentsInChildren<TouchableBoard>();

		foreach (var touchable in boardDesc.touchable)
		{
			if (touchable.type == TouchableBoardType.Board)
			{
				boardDesc.boardTouchable = touchable;
			}

			if (touchable.type == TouchableBoardType.Lock)
			{
				boardDesc.lockTouchable = touchable;
			}
		}

		boardDesc.animator.speed = 0;

		return boardDesc;
	}

	/// <summary>
	/// Sampling interval, in seconds, for drag velocity.
	/// </summary>
	private float velocityFrameDuration = 0.1f; 
	void Update()
	{
		// Releasing JoystickButton14 after a press started below presses play and skips the rest
		// of the frame.
		if (watchTouchRelease && Input.GetKeyUp(KeyCode.JoystickButton14))
		{
			watchTouchRelease = false;
			playButton.CancelPress();
			PressPlayButton();
			return;
		}


		// Letting go of the remembered arrow ends the repeat streak, so the next press scrolls at
		// base speed.
		if (lastScrollKey != KeyCode.None && !Input.GetKey(lastScrollKey))
		{
			lastScrollKey = KeyCode.None;
			scrollSpeedFactor = 1;
		}

		// Outside TV mode any UI selection is cleared each frame so keys drive the boards rather
		// than buttons.
		if (eventSystem.currentSelectedGameObject != null)
		{
			if (!isTV)
			{
				eventSystem.SetSelectedGameObject(null);
			}
		}
		else
		{
			// submited blocks further submits once play is pressed, and an inactive event system
			// means input is switched off during a scroll.
			if (Input.GetAxisRaw("Submit") != 0 && !submited && eventSystem.gameObject.activeSelf)
			{
				if (PressPlayButton())
				{
					playButton.StartPressing();
				}
				return;
			}

			if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.LeftArrow))
			{
				if (eventSystem.gameObject.activeSelf)
				{
					bool doubleClick = false;
					int dir = 0;

					if (Input.GetKey(KeyCode.RightArrow))
					{
						if (lastScrollKey == KeyCode.RightArrow)
						{
							doubleClick = true;
						}

						lastScrollKey = KeyCode.RightArrow;
						dir = +1;
					}

					// With both arrows held, left wins because it is checked last.
					if (Input.GetKey(KeyCode.LeftArrow))
					{
						if (lastScrollKey == KeyCode.LeftArrow)
						{
							doubleClick = true;
						}

						lastScrollKey = KeyCode.LeftArrow;
						dir = -1;
					}

					int targetLevel = currentBoard.level + dir;

					if (IsLevelValid(targetLevel))
					{
						if (doubleClick)
						{
							// Repeats multiply the factor by 1.25, capped at 5, so speeds run 25,
							// 31.25, about 39 and on up to 100.
							scrollSpeedFactor = Mathf.Min(5, scrollSpeedFactor * 1.25f);
						}

						// Input stays off until AnimateScroll finishes and turns it back on, so
						// scrolls cannot overlap.
						EnableInput(false);

						float speed = 20 * (doubleClick ? scrollSpeedFactor : 1);
						StartCoroutine(AnimateScroll(dir, 0, speed));
					}
					return;
				}
			}
		}
		

		if (Input.GetKeyDown(KeyCode.JoystickButton14) && eventSystem.gameObject.activeSelf && eventSystem.currentSelectedGameObject == null)
		{
			playButton.StartPressing();
			watchTouchRelease = true;
		}


		if (!isTV && !isMobile && Input.GetKeyDown("escape"))
		{
			Application.Quit();
		}



		// A stage moved by a swap or coroutine since last frame becomes the new target, so easing
		// does not drag it back.
		if (stage != prevSmoothStage)
		{
			targetSmoothStage = stage;
		}

		if (stage != targetSmoothStage)
		{
			float delta = Mathf.Abs(stage - targetSmoothStage);

			if (delta < 0.001f)
			{
				stage = targetSmoothStage;
				UpdateToStage();
			}
			else
			{
				// The lerp factor scales with the remaining gap: at 60 fps and a gap of 0.5, half
				// the gap closes in one frame, and easing slows as the gap shrinks until it snaps
				// below 0.001.
				stage = Mathf.Lerp(stage, targetSmoothStage, Time.deltaTime * (60 * delta));
				UpdateToStage();
			}
		}
		prevSmoothStage = stage;
	}

	/// <summary>
	/// Picks the W or H variants of the board slide clips by whether the screen is wider than tall;
	/// called at each touch and scroll, so orientation changes take effect.
	/// </summary>
	void InitAnimationsHashes()
	{
		string dir = Screen.width > Screen.height ? "W" : "H";

		slideOutHash = Animator.StringToHash("SlideOut" + dir);
		slideInHash = Animator.StringToHash("SlideIn" + dir);
		canvasSlideInHash = Animator.StringToHash("SlideIn");
		canvasSlideOutHash = Animator.StringToHash("SlideOut");
	}

	/// <summary>
	/// Bumped by each touch and each WigglePlayButton call; a pending wiggle plays only if no bump
	/// came during its delay.
	/// </summary>
	int wigglePlayButtonSeq = 0;

	public void TouchStart(Vector2 pos)
	{
		// firstTouch lets drag and end events through only after a start has been seen.
		firstTouch = true;

		if (isTV && eventSystem.currentSelectedGameObject != null)
		{
			return;
		}

		InitAnimationsHashes();
		wigglePlayButtonSeq++;

		touched = true;

		// Opens a new velocity sampling window at the touch point.
		velocity = Vector2.zero;
		velocityOrigin = pos;
		touchStart = pos;
		velocityNextTime = Time.time + velocityFrameDuration;

		stageOnStart = stage;
	}




	/// <summary>
	/// delta.x is treated as the displacement since the touch began and subtracted from the
	/// starting stage: from stage 0, delta.x of -0.5 gives a target of 0.5, towards the next level,
	/// clamped to [-1, 1].
	/// </summary>
	public void TouchDrag(Vector2 pos, Vector2 delta)
	{
		if (!firstTouch)
		{
			return;
		}

		// In TV mode a y delta above 0.3 clears a UI selection, and one below -0.3 with nothing
		// selected moves focus to the sfx button and lets the board settle.
		if (isTV)
		{
			// tvOS
			if (eventSystem.currentSelectedGameObject != null)
			{
				if (delta.y > 0.3f)
				{
					eventSystem.SetSelectedGameObject(null);
				}
				return;
			}
			else
			{
				if (delta.y < -0.3f)
				{
					eventSystem.SetSelectedGameObject(sfxButton.gameObject);
					touched = false;
					velocity = Vector2.zero;
					StartCoroutine(AnimateLanding());
					return;
				}
			}
		}

		if (watchTouchRelease)
		{
			if (Vector2.Distance(touchStart, pos) > 0.1f)
			{
				watchTouchRelease = false;
				playButton.CancelPress();
			}
		}

		// Velocity is resampled at most every 0.1 s, starting a new window each time.
		if (velocityNextTime < Time.time)
		{
			CalcVelocity(pos);
			velocityOrigin = pos;
			velocityNextTime = Time.time + velocityFrameDuration;
		}


		targetSmoothStage = Mathf.Clamp(stageOnStart - delta.x, -1, +1);
	}

	Vector2 velocity;
	Vector2 velocityOrigin;
	float velocityNextTime = 0;


	bool touched;
	bool firstTouch;
	Vector2 touchStart;



	/// <summary>
	/// Takes a final velocity sample if the current window has run out, then lets AnimateLanding
	/// carry the board.
	/// </summary>
	public void TouchEnd(Vector2 pos, Vector2 delta)
	{
		if (!firstTouch)
		{
			return;
		}

		if (isTV && eventSystem.currentSelectedGameObject != null)
		{
			return;
		}


		touched = false;

		if (velocityNextTime < Time.time)
		{
			CalcVelocity(pos);
		}


		StartCoroutine(AnimateLanding());
	}

	/// <summary>
	/// velocityNextTime minus the frame duration is the window start, so this is displacement over
	/// elapsed time: 0.2 units over 0.12 s gives about 1.67 per second.
	/// </summary>
	void CalcVelocity(Vector2 pos)
	{
		velocity = (pos - velocityOrigin) / (Time.time - velocityNextTime + velocityFrameDuration);
	}







	/// <summary>
	/// Eases stage towards 0 while applying decaying release velocity, stopping when a scroll
	/// starts, a new touch begins, or stage and velocity have both snapped to zero. Since
	/// UpdateToStage swaps boards once |stage| passes 0.5, a fling past half-way settles on the
	/// neighbouring level.
	/// </summary>
	IEnumerator AnimateLanding()
	{
		while (!scrollingAnimation && !touched && (stage != 0 || velocity.magnitude > 0))
		{
			stage = Mathf.SmoothStep(stage, 0, Time.deltaTime * 5);

			// apply inertia
			stage -= velocity.x * Time.deltaTime * 2;
			// Clamping keeps a strong fling from carrying stage past a full board.
			stage = Mathf.Clamp(stage, -1, 1);
			velocity = Vector2.Lerp(velocity, Vector2.zero, Time.deltaTime * 5);

			// snap value at end
			if (Mathf.Abs(stage) < 0.001f)
			{
				stage = 0;
			}

			// snap velocity at end
			if (velocity.magnitude < 0.01f)
			{
				velocity = Vector2.zero;
			}

			UpdateToStage();

			yield return null;
		}
	}

	bool scrollingAnimation = false;
	/// <summary>
	/// Nearest level to currentBoard.level + stage, clamped to the valid range; its name and number
	/// are displayed and PressPlayButton starts it.
	/// </summary>
	int showedLevel;

	/// <summary>
	/// Moves stage to dir (±1) through SmoothStep with t growing by 0.15 * speed per second, so at
	/// speed 20 t reaches 1 within about a third of a second; afterwards the boards swap and stage
	/// returns near 0.
	/// </summary>
	IEnumerator AnimateScroll(int dir, float delay = 0, float speed = 1)
	{
		int targetLevel = currentBoard.level + dir;
		if (!IsLevelValid(targetLevel))
		{
			yield break;
		}

		yield return null;

		EnableInput(false);

		scrollingAnimation = true;

		yield return new WaitForSeconds(delay);

		InitAnimationsHashes();

		float t = 0;

		while (stage != dir)
		{
			t += (Time.deltaTime * 0.15f) * speed;

			stage = Mathf.SmoothStep(stage, dir, t);
			stage = Mathf.Clamp(stage, -1, 1);

			// snap value at end
			if (Mathf.Abs(stage - dir) < 0.001f)
			{
				// Leaving before the last pose lets SwapIfNecessary below see stage near dir and
				// swap, bringing stage back near 0.
				break;
			}
			// Swapping is held off during the scroll so the boards do not exchange mid-animation.
			UpdateToStage(false);

			yield return null;
		}

		SwapIfNecessary(dir);

		EnableInput(true);

		scrollingAnimation = false;
	}




	//This board gets the new level and becomes current
	void Swap(int dir)
	{
		if (!IsLevelValid(temporaryBoard.level))
		{
			return;
		}

		stage -= dir;
		stageOnStart -= dir;

		BoardDescriptor tmp = currentBoard;
		currentBoard = temporaryBoard;
		temporaryBoard = tmp;
	}




	/// <summary>
	/// For stage &gt; 0 the neighbour is the next level and slides in as the current board slides
	/// out; for stage &lt; 0 it is the previous level and the clips are posed from their far end at
	/// 1 + stage.
	/// </summary>
	void UpdateToStage(bool allowSwap = true, float dir = 0)
	{
		if (allowSwap)
		{
			SwapIfNecessary(dir);
		}
		
		if (stage == 0)
		{
			if (temporaryBoard.gameObject.activeSelf)
			{
				temporaryBoard.gameObject.SetActive(false);
			}
		}
		else
		{
			bool dir1 = stage > 0;

			int prevTmpLevel = temporaryBoard.level;
			// The neighbour's level follows the sign of stage, and its lock state is refreshed
			// only when that level changes.
			temporaryBoard.level = currentBoard.level + (dir1 ? 1 : -1);

			if (prevTmpLevel != temporaryBoard.level)
			{
				BoardDescriptorLevelUpdated(temporaryBoard);
			}
			
			var isValid = IsLevelValid(temporaryBoard.level);

			if (temporaryBoard.gameObject.activeSelf != isValid)
			{
				temporaryBoard.gameObject.SetActive(isValid);
			}
			
			// Without a neighbour the current board moves only 0.4 of the stage, giving resistance
			// at the ends: stage 0.5 on the last level poses SlideOut at 0.2.
			currentBoard.animator.Play(dir1 ? slideOutHash : slideInHash, -1, (dir1 ? 0 : 1) + stage * (isValid ? 1 : 0.4f));
			if (isValid) // avoid glitch where very low visibility cube was lit at top-right corner
			{
				temporaryBoard.animator.Play(!dir1 ? slideOutHash : slideInHash, -1, (dir1 ? 0 : 1) + stage);
			}
		}

		// At level 3 and stage 0.3, clampedStage 3.3 rounds to 3 and SlideOut plays at 0.6; at
		// stage 0.6 it rounds to 4 with deltaToLevel -0.4 and SlideIn plays at 0.2.
		float clampedStage = Mathf.Clamp(currentBoard.level + stage, 1, levelCount);

		int stageLevel = Mathf.RoundToInt(clampedStage); // nearest level
		float deltaToLevel = clampedStage - stageLevel;

		if (showedLevel != stageLevel)
		{
			showedLevel = stageLevel;
			UpdateShowedLevelText();
		}


		// The score panel changes once the fractional level is more than 0.6 from the level it
		// shows; while it is already animating it is updated at once instead of restarting
		// ScoreOut.
		if (Mathf.Abs(scoreForLevel - clampedStage) > 0.6)
		{
			scoreForLevel = stageLevel;

			if (animatingScore)
			{
				UpdateScore();
			}
			else
			{
				UpdateScoreAnimated();
			}
		}



		if (deltaToLevel >= 0)
		{
			canvasAnimator.Play(canvasSlideOutHash, -1, deltaToLevel * 2);
		}
		else
		{
			canvasAnimator.Play(canvasSlideInHash, -1, 1 + deltaToLevel * 2);
		}
	}

	void UpdateShowedLevelText()
	{
		// Zero-padded to three digits, so level 7 shows as 007.
		levelNumberText.text = showedLevel.ToString("000");

		var data = levelBuilder.levels[showedLevel - 1];

		levelNameText.text = data.levelName;

		if (persistLevels[showedLevel - 1].unlocked)
		{
			levelNameText.color = levelNameTextColor;
			levelNumberText.color = levelNumberTextColor;
		}
		else
		{
			levelNameText.color = lockedTextColor;
			levelNumberText.color = lockedTextColor;
		}
	}
	
	/// <summary>
	/// True from the start of ScoreOut until ScoreInFinished.
	/// </summary>
	bool animatingScore = false;
	int scoreForLevel = 1;

	/// <summary>
	/// Swoop sounds are skipped while this is negative; each skipped ScoreOutFinished raises it by
	/// one.
	/// </summary>
	int firstSwoop = -1; 

	void UpdateScoreAnimated()
	{
		animatingScore = true;
		// The sequence continues in ScoreOutFinished, which MenuEvents forwards here.
		canvasAnimator.Play("ScoreOut");
	}

	public void ScoreOutFinished()
	{
		animatingScore = true;

		UpdateScore();
		canvasAnimator.Play("ScoreIn");

		// play sound only if already seen a level
		if (firstSwoop < 0)
		{
			firstSwoop++;
		}
		else
		{
			MusicSingleton.Instance.menuAudio.PlayOneShot(prefabs.swoopClip, 0.2f);
		}
	}
	public void ScoreInFinished()
	{
		animatingScore = false;
	}

	// called from animation
	IEnumerator WigglePlayButton(float delay)
	{
		// Any touch or later wiggle request during the delay bumps the sequence and cancels this
		// wiggle.
		var seq = ++wigglePlayButtonSeq;
		yield return new WaitForSeconds(delay);

		if (seq == wigglePlayButtonSeq)
		{
			canvasAnimator.Play("WigglePlayBtn");
		}
	}
	
	/// <summary>
	/// Best time is shown as hours, minutes and seconds, e.g. 3725.4 s shows 01:02:05, and
	/// unfinished levels show dashes; stars from index persist.stars up are hidden, and locked
	/// levels show the lock panel instead of timer, stars and play button.
	/// </summary>
	void UpdateScore()
	{
		var data = levelBuilder.levels[scoreForLevel - 1];
		var persist = persistLevels[scoreForLevel - 1];
		
		System.TimeSpan t = System.TimeSpan.FromSeconds(persist.bestTime);
		
		if (persist.finished)
		{
				timerText.text = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
		}
		else
		{
			timerText.text = "--:--:--";
		}
		
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].gameObject.SetActive(i < persist.stars);
		}


		timerGroup.SetActive(persist.unlocked);
		starsGroup.SetActive(persist.unlocked);
		playButtonGroup.SetActive(persist.unlocked);
		lockPanelGroup.SetActive(!persist.unlocked);
	}
	

	bool IsLevelValid(int levelNumber)
	{
		// Levels are numbered 1 to levelCount.
		return levelNumber > 0 && levelNumber <= levelCount;
	}


	/// <summary>
	/// With no direction the half-way point decides a swap; a directed scroll swaps past 0.2,
	/// testing its own direction first. Near rest the hidden board's pieces get new random tilts,
	/// rerun on each call while |stage| stays below 0.1.
	/// </summary>
	void SwapIfNecessary(float dir)
	{
		if (dir == 0)
		{
			if (stage > 0.5f)
			{
				Swap(1);
			}

			if (stage < -0.5f)
			{
				Swap(-1);
			}
		}
		else if (dir > 0)
		{
			if (stage > 0.2)
			{
				Swap(1);
			}

			if (stage < -0.2)
			{
				Swap(-1);
			}
		}
		else
		{
			if (stage < -0.2)
			{
				Swap(-1);
			}

			if (stage > 0.2)
			{
				Swap(1);
			}
		}

		if (Mathf.Abs(stage) < 0.1)
		{
			for (int i = 0; i < temporaryBoard.touchable.Length; i++)
			{
				temporaryBoard.touchable[i].RandomizeRotation();
			}
		}
	}

	/// <summary>
	/// Out-of-range levels leave the board unchanged; otherwise the lock or the board child is
	/// shown, and each glow is active only when its piece is.
	/// </summary>
	void BoardDescriptorLevelUpdated(BoardDescriptor bd)
	{
		var index = bd.level - 1;
		if (index >= 0 && index < levelCount)
		{
			var persist = persistLevels[index];
			
			bd.lockTouchable.gameObject.SetActive(!persist.unlocked);
			bd.boardTouchable.gameObject.SetActive(persist.unlocked);
			
			for (int j = 0; j < bd.touchable.Length; j++)
			{
				bd.touchable[j].glow.gameObject.SetActive(bd.touchable[j].gameObject.activeSelf);
			}			
		}
	}







	
	/// <summary>
	/// Returns true only when loading starts, false if play was already pressed or the shown level
	/// is locked; the game scene receives the 0-based level index through
	/// GameController.currentLevel.
	/// </summary>
	public bool PressPlayButton()
	{
		if (submited)
		{
			return false;
		}

		int idx = showedLevel - 1;

		LevelPersistentData persist = persistLevels[idx];
		if (!persist.unlocked)
		{
			return false;
		}

		submited = true;
		EnableInput(false);

		PlayClickSound();


		fading.FadeOut(() =>
		{
			GameController.currentLevel = idx;

			SceneManager.LoadScene("Scene");
		});
		return true;
	}

	/// <summary>
	/// Update treats an inactive event system as input switched off.
	/// </summary>
	void EnableInput(bool enabled)
	{
		eventSystem.gameObject.SetActive(enabled);
		touchCollider.enabled = enabled;
	}

	void UpdateVolumeSprites()
	{
		if (GameController.musicVolume > 0)
		{
			musicButtonImage.sprite = musicOn;
		}
		else
		{
			musicButtonImage.sprite = musicOff;
		}


		if (GameController.sfxVolume > 0)
		{
			sfxButtonImage.sprite = speakerOn;
		}
		else
		{
			sfxButtonImage.sprite = speakerOff;
		}
	}

	public void OnSpeakerButtonClick()
	{
		// Sfx volume toggles between 0 and 1 and is applied to both the sfx and menu faders.
		GameController.sfxVolume = GameController.sfxVolume > 0 ? 0 : 1;

		MusicSingleton.Instance.sfxFader.SetVolume(GameController.sfxVolume);
		MusicSingleton.Instance.menuFader.SetVolume(GameController.sfxVolume);

		SaveAudioSettings();
		UpdateVolumeSprites();

		PlayClickSound();
	}

	public void OnMusicButtonClick()
	{
		// Music fades out over 0.7 s when switched off and in over 0.35 s when switched on,
		// restarting playback if it had stopped.
		if (GameController.musicVolume > 0)
		{
			MusicSingleton.Instance.musicFader.targetVolume = 0;
			StartCoroutine(MusicSingleton.Instance.musicFader.Fade(0.7f));
			GameController.musicVolume = 0;
		}
		else
		{
			if (!MusicSingleton.Instance.musicAudio.isPlaying)
			{
				MusicSingleton.Instance.musicAudio.Play();
			}

			GameController.musicVolume = 1;
			MusicSingleton.Instance.musicFader.targetVolume = 1;
			StartCoroutine(MusicSingleton.Instance.musicFader.Fade(0.35f));
		}

		SaveAudioSettings();
		UpdateVolumeSprites();
		PlayClickSound();
	}

	void SaveAudioSettings()
	{
		// Stores only on/off flags derived from the current volumes.
		PersistentData.current.musicEnabled = GameController.musicVolume > 0;
		PersistentData.current.sfxEnabled = GameController.sfxVolume > 0;

		PersistentData.Save();
	}
	
	void PlayClickSound()
	{
		MusicSingleton.Instance.PlayClickSound();
	}
	
}
