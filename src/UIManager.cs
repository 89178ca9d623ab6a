/*
 * A singleton HUD controller that survives scene loads and shows bubble and life counts, star
 * icons and a set of sliding panels. Six panels report show and hide to it through their events.
 * It keeps a list of shown panels, pausing the game when the first one opens and resuming when the
 * last one closes. Messenger messages switch the touch controls between on-foot and lander actions
 * and toggle the universe map. After each level load, a coroutine waits until the player is near
 * the current world system and then refreshes the star icons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A class to hold the HUD information like points collected and player's health.
/// </summary>
public class UIManager : MonoBehaviour {

	/// <summary>
	/// Count has no panel behind it; OpenPanel and ClosePanel ignore it.
	/// </summary>
	public enum UIPanelType
	{
		Tutorial = 0,
		Pause = 1,
		Satellite = 2,
		LanderTutorial = 3,
		SatelliteTutorial = 4,
		GameOver = 5,
		BlockInput = 6,
		Count
	}

	public RectTransform[] stars;
	public Text bubbles;
	public Text lives;
	/// <summary>
	/// Indexed by UITouchArea.UIControl values cast to int, so array order must match that enum:
	/// Jump at 2, ThrowBubble at 3, Interact at 4.
	/// </summary>
	public UITouchArea[] touchArea;
	public UIPanel blockInputPanel;
	public UIPanel tutorialPanel;
	public UIPanel landerTutorialPanel;
	public UIPanel satelliteTutorialPanel;
	public UIPanel satellitePanel;
	public UIPanel pausePanel;
	public UIPanel inputPanel;
	public UIPanel radarPanel;
	public UIPanel adsPanel;
	public UIPanel gameOverPanel;
	public PointOfInterest radarPOI;
	public UIPanel mapPanel;
	public GameObject newMap;

	private int lifeCount;
	private int bubbleCount;
	private Coroutine bubbleCoroutine;
	private Coroutine lifeCoroutine;
	private static Dictionary<string, int> hm;

	/// <summary>
	/// Only the six panels registered in Awake ever enter this list, so blockInputPanel,
	/// radarPanel, adsPanel and inputPanel never pause the game.
	/// </summary>
	private List<UIPanel> panelStack = new List<UIPanel>();

	#region SINGLETON CONSTRUCTOR
	private static UIManager s_Instance = null;
	public static UIManager Instance
	{
		get {
			if(s_Instance == null) {
				// Finds an instance in the scene if this is read before Awake has run; it can
				// still return null when none exists.
				s_Instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			}
			return s_Instance;
		}
	}
	#endregion
	
	
	#region // Unity Callbacks //
	
	void Awake() {
		if(s_Instance == null) { s_Instance = this; }
		else if(s_Instance != this) {
			Debug.LogWarning("More than one UIManager component found in the scene!");
			// The duplicate's whole GameObject is destroyed before it adds any listeners, so only
			// the first instance handles panel events.
			DestroyImmediate(this.gameObject); 
			return;
		}
		DontDestroyOnLoad(this.gameObject);

		// Each panel's show and hide feed the pause bookkeeping in OnShowPanel and OnHidePanel.
		tutorialPanel.OnShow.AddListener(OnShowPanel);
		tutorialPanel.OnHide.AddListener(OnHidePanel);
		landerTutorialPanel.OnShow.AddListener(OnShowPanel);
		landerTutorialPanel.OnHide.AddListener(OnHidePanel);
		satelliteTutorialPanel.OnShow.AddListener(OnShowPanel);
		satelliteTutorialPanel.OnHide.AddListener(OnHidePanel);
		satellitePanel.OnShow.AddListener(OnShowPanel);
		satellitePanel.OnHide.AddListener(OnHidePanel);
		pausePanel.OnShow.AddListener(OnShowPanel);
		pausePanel.OnHide.AddListener(OnHidePanel);
		gameOverPanel.OnShow.AddListener(OnShowPanel);
		gameOverPanel.OnHide.AddListener(OnHidePanel);
	}

	void OnEnable() {
		Messenger.AddListener<bool>(gameObject, "LanderControl", OnLanderControl);		
		Messenger.AddListener<bool>(gameObject, "UniverseMap", OnUniverseMap);		
		Messenger.AddListener(gameObject, "AdditiveLevelWasLoaded", OnAdditiveLevelWasLoaded);		
	}

	void OnDisable() {
		Messenger.RemoveListener<bool>(gameObject, "LanderControl", OnLanderControl);	
		Messenger.RemoveListener<bool>(gameObject, "UniverseMap", OnUniverseMap);		
		Messenger.RemoveListener(gameObject, "AdditiveLevelWasLoaded", OnAdditiveLevelWasLoaded);		
	}

	void OnDestroy() {
		if(s_Instance == this) {
			s_Instance = null;
		}
	}

	void OnLevelWasLoaded(int level) {
		// Star icons are refreshed after both full and additive level loads.
		StartCoroutine(UpdateUI());
	}

	void OnAdditiveLevelWasLoaded() {
		StartCoroutine(UpdateUI());
	}

	#endregion // Unity Callbacks //


	public void InitBubbleCount(int bubble)
	{
		if (bubbles != null) {
			bubbles.text = bubble.ToString();
			// Sets the count without starting the flash or hiding the ads panel, unlike
			// SetBubbleCount.
			bubbleCount = bubble;
		}

	}
	
	public void SetBubbleCount(int bubble) 
	{
		if (bubbles != null)  {
			bubbles.text = bubble.ToString();
			bubbleCount = bubble;
			// For example, 9 starts the flash unless it is already running; 10 to 20 change only
			// the text; 21 hides the ads panel if it is shown.
			if (bubble < 10) {
				if (bubbleCoroutine == null) {
					bubbleCoroutine = StartCoroutine(BubbleFlash());
				}
			}
			else if (bubble > 20) {
				if (adsPanel.State == UIPanel.UIState.Active) {
					adsPanel.Activate(false);
				}
			}
		}
	}

	public void initLifeCount(int life)
	{	
		if (lives != null) {
			lives.text = life.ToString();
			// Sets the baseline, so a later SetLifeCount with the same value does not flash.
			lifeCount = life;
		}
	}

	public void SetLifeCount(int life) 
	{
		if (lives != null) {
			lives.text = life.ToString();
			// Only flash for gaining or losing a life
			if (lifeCount != life) {
				// If a flash is already running, the new count is still stored but no second flash
				// starts.
				if (lifeCoroutine == null) {
					lifeCoroutine = StartCoroutine(LifeFlash(life));
				}
				// This must come after StartCoroutine. LifeFlash compares life with lifeCount in
				// its first step, which runs inside StartCoroutine, so it still sees the old
				// count.
				lifeCount = life;
			}
		}
	}

	/// <summary>
	/// Only these five names map to panels; any other string does nothing, and Satellite and
	/// SatelliteTutorial can't be opened this way.
	/// </summary>
	public void OpenPanel(string panel) {
		switch (panel) {
			case "Tutorial":
				OpenPanel(UIPanelType.Tutorial);
				break;
			case "Lander":
				OpenPanel(UIPanelType.LanderTutorial);
				break;
			case "Pause":
				OpenPanel(UIPanelType.Pause);
				break;
			case "GameOver":
				OpenPanel(UIPanelType.GameOver);
				break;
			case "BlockInput":
				OpenPanel(UIPanelType.BlockInput);
				break;
		}
	}

	public void OpenPanel(UIPanelType panelType) {
		switch (panelType) {
			case UIPanelType.Tutorial:
				tutorialPanel.Activate(true);
				break;
			case UIPanelType.LanderTutorial:
				landerTutorialPanel.Activate(true);
				break;
			case UIPanelType.SatelliteTutorial:
				satelliteTutorialPanel.Activate(true);
				break;
			case UIPanelType.Pause:
				pausePanel.Activate(true);
				break;
			case UIPanelType.Satellite:
				satellitePanel.Activate(true);
				break;
			case UIPanelType.GameOver:
				gameOverPanel.Activate(true);
				break;
			case UIPanelType.BlockInput:
				blockInputPanel.Activate(true);
				break;
		}
	}

	public void ClosePanel(UIPanelType panelType) {
		switch (panelType) {
			case UIPanelType.Tutorial:
				tutorialPanel.Activate(false);
				break;
			case UIPanelType.LanderTutorial:
				landerTutorialPanel.Activate(false);
				break;
			case UIPanelType.SatelliteTutorial:
				satelliteTutorialPanel.Activate(false);
				break;
			case UIPanelType.Pause:
				pausePanel.Activate(false);
				break;
			case UIPanelType.Satellite:
				satellitePanel.Activate(false);
				break;
			case UIPanelType.GameOver:
				gameOverPanel.Activate(false);
				break;
			case UIPanelType.BlockInput:
				blockInputPanel.Activate(false);
				break;
		}
	}

	void OnShowPanel(UIPanel panel) {
		// Taking the count first means PauseGame(true) is called only on the change from empty to
		// non-empty. Opening Pause while Tutorial is shown adds Pause to the list without pausing
		// again, and Contains stops duplicates.
		int panels = panelStack.Count;
		if (!panelStack.Contains(panel)) {
			panelStack.Add(panel);
		}
		if (panels == 0 && panelStack.Count > 0) {
			GameManager.Instance.PauseGame(true);
		}
	}

	void OnHidePanel(UIPanel panel) {
		int panels = panelStack.Count;
		// Removing a panel that isn't listed does nothing, so hiding it can never resume the game.
		panelStack.Remove(panel);
		if (panels > 0 && panelStack.Count == 0) {
			GameManager.Instance.PauseGame(false);
		}
	}

	void OnLanderControl(bool control) {
		if (control) {
			// In the lander, the Jump and ThrowBubble controls become TakeOff and Land, and the
			// radar is shown only then.
			touchArea[(int)UITouchArea.UIControl.Jump].TouchActionId = UITouchAction.TouchActionId.TakeOff;
			touchArea[(int)UITouchArea.UIControl.ThrowBubble].TouchActionId = UITouchAction.TouchActionId.Land;
			radarPanel.Activate(true);
		}
		else {
			touchArea[(int)UITouchArea.UIControl.Jump].TouchActionId = UITouchAction.TouchActionId.Jump;
			touchArea[(int)UITouchArea.UIControl.ThrowBubble].TouchActionId = UITouchAction.TouchActionId.ThrowBubble;
			radarPanel.Activate(false);
		}
	}

	void OnUniverseMap(bool active) {
		inputPanel.Activate(!active);
		// The new-map indicator is hidden whenever the map is opened or closed.
		newMap.SetActive(false);
		UniverseManager.Instance.OnUniverseMap(active);
	}

	public void OnStarCollected() {
		// Hides every icon, then shows the first N, where N is the world system's stars clamped to
		// the icon count. With 5 icons and 3 stars, icons 0 to 2 are shown. With no current world
		// system, all stay hidden.
		for (int i = 0; i < stars.Length; i++) {
			stars[i].gameObject.SetActive(false);
		}
		WorldSystem worldSystem = UniverseManager.Instance.GetCurrentWorldSystem();
		if (worldSystem != null) {
			for (int i = 0; i < Mathf.Min(stars.Length, worldSystem.stars); i++) {
				stars[i].gameObject.SetActive(true);
			}
		}
	}

	IEnumerator UpdateUI() {
		yield return new WaitForEndOfFrame();

		// Ensure player position is correctly initialized
		bool updateStars = false;

		while (!updateStars) {
			Vector2 wsPos = UniverseManager.Instance.GetCurrentWorldSystemScaledPosition();
			Vector2 playerPos = UniverseManager.Instance.GetPlayerScaledPosition();
			// A squared distance under 100 means within 10 scaled units. The loop checks once per
			// frame and keeps waiting until that holds.
			if (Vector2.SqrMagnitude(playerPos - wsPos) < 100f) {
				updateStars = true;
			}
			yield return null;
		}
		OnStarCollected();
	}


	IEnumerator BubbleFlash() {
		PlayerHealth playerHealth = GameManager.Instance.player.GetComponent<PlayerHealth>();
		// The ads panel is offered only while the player has health left and a rewarded video is
		// ready.
		if (playerHealth.health > 0 && UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo")) {
			adsPanel.Activate(true);
		}
		// bubbleCount is re-read on every cycle, so a later SetBubbleCount ends the flash by
		// moving the count out of 1 to 9; a count of 0 also ends it. Each cycle plays the alarm,
		// hides the text for 0.3 s, then shows it for 0.7 s.
		while (bubbleCount > 0 && bubbleCount < 10) {
			AudioManager.Instance.Play("ALARM", gameObject);
			bubbles.enabled = false;
			yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.3f));
			bubbles.enabled = true;
			yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.7f));
		}
		bubbles.enabled = true;
		// Clearing the handle lets the next low count start a new flash.
		bubbleCoroutine = null;
	}

	IEnumerator LifeFlash(int life) {
		bool gainLife = (life > lifeCount);
		// A gain plays its sound at once, while a loss waits 0.6 s first. Both then blink the text
		// three times in 0.3 s steps and end with it shown.
		if (gainLife) {
			AudioManager.Instance.Play("1UP", gameObject);
		}
		else {
			yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.6f));
			AudioManager.Instance.Play("1DOWN", gameObject);
		}
		lives.enabled = false;
		yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.3f));
		lives.enabled = true;
		yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.3f));
		lives.enabled = false;
		yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.3f));
		lives.enabled = true;
		yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.3f));
		lives.enabled = false;
		yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.3f));
		lives.enabled = true;
		lifeCoroutine = null;
	}
}
