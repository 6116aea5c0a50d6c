/*
 * Runs the instrument-pairing game as a scene singleton. GameLauncher activates a classic level,
 * and initGame randomly draws pairs of instruments and players from pools and links each pair both
 * ways. Drag state is shared with Instrument through draggedObject, isDragging and pairFound.
 * Completion moves a matched instrument onto its player, shifts both into the paired lists and
 * raises isCompleting, and Update then polls until the player's clip stops. Once no unmatched pair
 * remains, the stage switches to ghost mode through PrepareGameMode2, clearGame and InitGameMode2.
 * ResetAndStart returns to the level selector and, for a finished stage, unlocks and saves the
 * next one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameManagerTimbre : MonoBehaviour
{
    public enum       GameMode { ghost, classic };

    private int       level;

    private static GameManagerTimbre  instance = null;
    public static GameManagerTimbre    Instance  
    {
        get { return instance; }
    }

    public bool                       isIntro;
    public bool                       _reminderActivated;

    /// <summary>
    /// Level roots are indexed by stage minus one, so stage 1 uses element 0. lvlObjListM2 holds
    /// the ghost-mode root for the same stage at the same index.
    /// </summary>
    [Header("Levels List Mode Classic")]
    [SerializeField]
    private List<GameObject>          lvlObjList;
    [Header("Levels List Mode Fantome")]
    [SerializeField]
    private List<GameObject>          lvlObjListM2;
    public GameObject                 introEndTriggerer;
    /// <summary>
    /// Pools that initGame draws from. Instrument.ListInit adds to the first and
    /// GhostInstrumentPlayer.Init to the second, and initGame removes every drawn entry so none is
    /// drawn twice.
    /// </summary>
    public List<GameObject>           myInstumentList     = new List<GameObject>();
    public List<GameObject>           myInstumentPlayersList = new List<GameObject>();
    /// <summary>
    /// Unmatched objects of the current round. Right after initGame, selectedInstruments[i] and
    /// selectedPlayers[i] form a pair, but Completion removes entries by value, so their indices
    /// stop lining up.
    /// </summary>
    public List<GameObject>           selectedInstruments = new List<GameObject>();
    public List<GameObject>           selectedPlayers     = new List<GameObject>();
    public List<GameObject>           pairedInstruments   = new List<GameObject>();
    public List<GameObject>           pairedPlayers       = new List<GameObject>();

	[HideInInspector]
	public bool 	                  isDragging;
    /// <summary>
    /// InitDrag in Instrument sets draggedObject only while it is null, so at most one instrument
    /// is dragged at a time. Instrument.MouseUp reads pairFound to choose between Completion and
    /// snapping back.
    /// </summary>
    public GameObject                 draggedObject;
	public bool                       pairFound;
    /// <summary>
    /// True from Completion until the paired player's audio stops; during that time Update polls
    /// checkEndingCompletion.
    /// </summary>
    public bool                       isCompleting;

	/// <summary>
	/// Number of pairs initGame draws, taken in GameLauncher from the level manager's
	/// levelInstrument count.
	/// </summary>
	private	int                       gameObjectNumbers;
	/// <summary>
	/// Highest unlocked stage loaded from GlobalDatas. Outside debug mode, LevelLocker leaves only
	/// that many level buttons interactable.
	/// </summary>
	private	int                       globalTimbreLevel;


    public GameObject                 endingScreen;
    public Text                       nxtLvlTxt;
    public AudioSource                audioManager;
    public AudioClip                  audioManagerClip1;

    // init level 1
    [HeaderAttribute("Init level")]
    public int                        Lvl1InstrumentsNumber;
    public int                        incrementVal;
    /// <summary>
    /// Once currentStage reaches this value, Completion writes "!!!" into nxtLvlTxt instead of
    /// clearing it.
    /// </summary>
    public int                        maxLevels;

    private int                       currentStage;
    [HideInInspector]
    public GameMode                   currentGameMode;

    private bool                      isReseting;
    /// <summary>
    /// Starts true and turns false only when Start finds a GlobalDatas object. While it is true,
    /// saves are skipped and every level button stays interactable.
    /// </summary>
    private bool                      debugMode = true; 


    // Variables for interactions with LvlManager
    [HideInInspector]
    public LevelManagerTimbre         currentLevelManager;

	void Awake()
	{
		// A second manager destroys its own GameObject and returns before overwriting instance, so
		// the first one to wake stays the singleton.
		if (instance != null && instance != this)
		{
			Object.Destroy(gameObject);
			return;
		}
        instance = this;
	}

    void Start() 
    {  
        // GameObject.Find looks the object up by name. Without it, progress is neither loaded nor
        // saved.
        if (GameObject.Find("GlobalDatas") != null)
        {
            debugMode = false;

            GlobalDatas.Instance.LoadGame("Timbre");
            globalTimbreLevel = (int)GlobalDatas.Instance.gameTimbreLevel;
            LevelLocker();

        }
        UIManagerTimbre.Instance.MenuBtn.SetActive(true);
        UIManagerTimbre.Instance.LevelBtn.SetActive(false);
    }

    void Update()
    {
        if (isCompleting && !isReseting)
            checkEndingCompletion();
    }

    // Initialisation
    public void     GameLauncher(int gameStage)
    {
        // Cleared so that Update's completion polling, which clearGame switched off, runs again
        // for the new stage.
        isReseting = false;
        // gameStage is 1-based; every level-list lookup below uses currentStage - 1.
        currentStage = gameStage;

        // activation level 
        lvlObjList[currentStage - 1].SetActive(true);
        lvlObjList[currentStage - 1].GetComponent<LevelManagerTimbre>().InitInstruments();
        // The pair count is read from the level's LevelManagerTimbre after its InitInstruments
        // call.
        gameObjectNumbers = lvlObjList[currentStage - 1].GetComponent<LevelManagerTimbre>().levelInstrument.Count;

        // activation gameMode1
        currentGameMode = GameMode.classic;

        // Overwrites the inspector value with the number of children under the level's Askers
        // object.
        Lvl1InstrumentsNumber = lvlObjList[currentStage - 1].transform.Find("Askers").transform.childCount;

        // UI management
        UIManagerTimbre.Instance.levelSelector.SetActive(false);
        UIManagerTimbre.Instance.classicTimbreElements.SetActive(true);
        UIManagerTimbre.Instance.MenuBtn.SetActive(false);
        UIManagerTimbre.Instance.LevelBtn.SetActive(true);
        UIManagerTimbre.Instance.OpenCloseCurtains(true);

        // initGame must come after the level activation above, because its loop is sized by
        // gameObjectNumbers.
        initGame();
        Intro();
    }

	private void	selectLevel()
	{	

	}

// Game Function

    // Init allGame
	private void 	initGame()
	{
        audioManager.clip = audioManagerClip1;

        // Every pooled object is hidden first; only the ones drawn below are shown again.
        foreach (GameObject lGO in myInstumentList)
        {
            lGO.SetActive(false);
        }
        foreach (GameObject lGO in myInstumentPlayersList)
            lGO.SetActive(false);

        // Each pass needs both pools non-empty, since the int form of Random.Range excludes Count.
        // Example: with 5 pooled instruments and 3 pairs, the draws pick from 5, then 4, then 3
        // entries, and 2 instruments stay hidden.
        for (int i = 0; i <= gameObjectNumbers - 1; i++)
        {
            int lIndex   = UnityEngine.Random.Range(0, myInstumentList.Count);

            selectedInstruments.Add(myInstumentList[lIndex]);
            selectedInstruments[i].SetActive(true);
            myInstumentList.Remove(myInstumentList[lIndex]);

            int lNumber = UnityEngine.Random.Range(0, myInstumentPlayersList.Count);
            selectedPlayers.Add(myInstumentPlayersList[lNumber]);
            selectedPlayers[i].SetActive(true);
            myInstumentPlayersList.Remove (myInstumentPlayersList[lNumber]);

            // The drawn player receives the drawn instrument's playerClip, and each side stores
            // the other. Completion and PrepareGameMode2 later follow these links.
            selectedPlayers[i].GetComponent<InstrumentPlayer>().playerAudioSource.clip = selectedInstruments[i].GetComponent<Instrument>().playerClip;
            selectedPlayers[i].GetComponent<InstrumentPlayer>().pairedInstrument = selectedInstruments[i];

            selectedInstruments[i].GetComponent<Instrument>().pairedPlayer = selectedPlayers[i];

            UIManagerTimbre.Instance.InitScrollContainer(selectedInstruments[i]);
            // Both Init calls run only after the cross-references above are in place.
            selectedPlayers[i].GetComponent<InstrumentPlayer>().Init();
            selectedInstruments[i].GetComponent<Instrument>().Init();
        }
	}

    // Launch intro
    private void Intro()
    {
        isIntro = true;
    } 

    public void EndIntro(GameObject triggerer)
    {
        // Each selected player's wiggle tween is cancelled first. AnimDelayer then waits for the
        // triggerer's sound to finish before opening the instrument menu.
        foreach (GameObject player in selectedPlayers)
            LeanTween.cancel(player.GetComponent<InstrumentPlayer>().wiggleTween);
        StartCoroutine(AnimDelayer(triggerer));
    }

    // End Completion
    public void     Completion()
    {
        // Reached from Instrument.MouseUp when pairFound is set, with draggedObject being the
        // released instrument.
        Instrument instrument              = draggedObject.GetComponent<Instrument>();
        InstrumentPlayer player            = instrument.pairedPlayer.GetComponent<InstrumentPlayer>();

        // The instrument tweens to the player's headPoint over 0.3 s and to pairedRotation over
        // 0.2 s.
        LeanTween.move(draggedObject, player.headPoint.transform.position, 0.3f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.rotate(draggedObject, instrument.pairedRotation, 0.2f);

        player.playerAudioSource.clip = instrument.completionClip;
        player.PlayClip();
        player.SetModeValidated(instrument);

        // Disabling both event triggerers keeps this pair from being dragged or matched again.
        instrument.GetComponent<InstrumentEventTriggerer>().enabled = false;
        instrument.pairedPlayer.GetComponent<InstrumentPlayerEventTriggerer>().enabled = false;

        foreach (Image img in instrument.imgsComp)
            img.DOFade(0f, .5f);

        // Moves the pair from the selected lists into the paired lists.
        selectedPlayers.Remove(instrument.pairedPlayer);
        pairedPlayers.Add(instrument.pairedPlayer);

        selectedInstruments.Remove(draggedObject);
        pairedInstruments.Add(draggedObject);

        isDragging         = false;
        pairFound          = false;
        isCompleting       = true;
        // isCompleting makes Update wait for the player's completion clip. Separately, the
        // instrument hides itself once its own audio source stops.
        StartCoroutine(instrument.checkEndSound(() => instrument.gameObject.SetActive(false)));

        // When both selected lists are empty, the last pair has been matched and the ending screen
        // shows.
        if (selectedPlayers.Count == 0 && selectedInstruments.Count == 0) 
        {
            if (currentStage >= maxLevels)
                nxtLvlTxt.text = "!!!";
            else
                nxtLvlTxt.text = string.Empty;

            endingScreen.SetActive(true);
        } 
        else if (selectedPlayers.Count != selectedInstruments.Count)
        {
            SceneLoader("Timbre");
        }
    }


    private void checkEndingCompletion()
    {
        // Fires once the completing player's audio source has stopped. It checks for the end of
        // the round, then clears draggedObject and isCompleting so polling stops.
        if (isCompleting && 
            !draggedObject.GetComponent<Instrument>().pairedPlayer.GetComponent<InstrumentPlayer>().playerAudioSource.isPlaying
            && draggedObject != null)
        {
            CheckEndGame();
            draggedObject = null;
            isCompleting = false;
        }
    }

    private void    CheckEndGame()
    {
        // Ghost data is copied from the paired lists before clearGame empties them, so the order
        // of these three calls matters.
        if (selectedPlayers.Count <= 0 && selectedInstruments.Count <= 0)
        {
            PrepareGameMode2();
            clearGame();
            InitGameMode2(); 
        }
    }

    // End Game Function
	private void 	InitGameMode2()
	{	
        // Swaps the classic UI for the ghost UI and tutorial and hides the ending screen shown by
        // Completion. It then enables the same stage's ghost root.
        UIManagerTimbre.Instance.classicTimbreElements.SetActive(false);
        UIManagerTimbre.Instance.ghostModeTimbreElements.SetActive(true);
        UIManagerTimbre.Instance.tutorialPanel.SetActive(true);
        Instance.endingScreen.SetActive(false);

        currentGameMode = GameMode.ghost;
        lvlObjListM2[currentStage - 1].SetActive(true);
        lvlObjListM2[currentStage - 1].GetComponent<LevelManagerTimbre>().InitInstrumentsM2();
	}

    public void     SceneLoader(string desiredScene)
    {
        GlobalDatas.Instance.LoadSceneAsync(desiredScene);
        if (!debugMode)
            GlobalDatas.Instance.SaveGame("Timbre");
    }

// Level Stuffs

    private void    LevelLocker()
    {
        // Each button is first made interactable; outside debug mode, buttons past index
        // globalTimbreLevel - 1 are disabled again. Example: globalTimbreLevel 2 with four buttons
        // leaves indices 0 and 1 enabled and 2 and 3 disabled.
        for (int i = 0, l = UIManagerTimbre.Instance.levelsBtns.Count; i < l;  i++)
        {
            UIManagerTimbre.Instance.levelsBtns[i].interactable = true;
            if (i > globalTimbreLevel - 1 && debugMode == false)
                UIManagerTimbre.Instance.levelsBtns[i].interactable = false;  
        }
    }

    // Delayer
    private IEnumerator AnimDelayer(GameObject trigger)
    {
        // Checks the triggerer's AudioSource once per unscaled second. When it is silent, plays
        // the menu enter animation and ends the intro.
        while (true)
        {   
            yield return new WaitForSecondsRealtime(1f);
            if (trigger.GetComponent<AudioSource>().isPlaying == false)
            {
                UIManagerTimbre.Instance.instruMenu.GetComponent<Animator>().Play("TimbreMenuEnterAnim");
                isIntro = false;
                StopCoroutine("AnimDelayer");
                yield break;
            }
            yield return null;
        }
    }

    private void    PrepareGameMode2()
    {
        // For each matched player, its attorney's ghost component receives the instrument's
        // attorneyClip and attorneyFaces, plus the first three maskedBackground sprites. Both
        // sprite lists therefore need at least three entries.
        int lCount = pairedPlayers.Count;
        for (int i = 0; i < lCount; i++)
        {
            var lPlayer        = pairedPlayers[i].GetComponent<InstrumentPlayer>();
            var lMask          = lPlayer.attorney.GetComponent<GhostInstrumentPlayer>();
            var lInstru        = lPlayer.pairedInstrument.GetComponent<Instrument>();

            lMask.playerClip               = lInstru.attorneyClip;
            for (int x = 0; x < 3; x++) 
            {
                lMask.backgrounds[x].sprite = lPlayer.maskedBackground[x].sprite;
                lMask.activationBtnSprites     = lInstru.attorneyFaces;
            }

        }

    }

    private void    clearGame()
    {
        // Blocks Update's completion polling until GameLauncher clears the flag.
        isReseting = true;
        // Stop Wiggle et planque le matos
        foreach (GameObject player in selectedPlayers)
            LeanTween.cancel(player.GetComponent<InstrumentPlayer>().wiggleTween);
        // Unmatched instruments join the paired list so the restore loop below covers them too.
        foreach (GameObject instrument in selectedInstruments)
            pairedInstruments.Add(instrument);
        selectedPlayers.Clear();
        selectedInstruments.Clear();
        // After this, initGame can draw only from entries added later.
        myInstumentList.Clear();
        myInstumentPlayersList.Clear();



        int instrumentCount = pairedInstruments.Count;
        int playerCount = pairedPlayers.Count;
        // End matos
        for (int j = 0; j < instrumentCount; j++)
        {
            pairedInstruments[j].GetComponent<InstrumentEventTriggerer>().enabled = true;
            // Each instrument is reparented under the classic level's answererTransformParent. Its
            // first image fades back in and its root Image turns transparent at once.
            pairedInstruments[j].transform.SetParent(lvlObjList[currentStage - 1].GetComponent<LevelManagerTimbre>().answererTransformParent);
            pairedInstruments[j].GetComponent<Instrument>().imgsComp[0].DOFade(1f, 0.5f);
            pairedInstruments[j].GetComponent<Instrument>().imgsComp[0].gameObject.SetActive(true);
            pairedInstruments[j].GetComponent<Image>().DOFade(0f, 0f);
            pairedInstruments[j].gameObject.SetActive(true);
        }
        for (int j = 0; j < playerCount; j++)
        {
            pairedPlayers[j].GetComponent<InstrumentPlayerEventTriggerer>().enabled = true;
        }

        pairedInstruments.Clear();
        pairedPlayers.Clear();

        SoundManagerTimbre.Instance.Clear();
        UIManagerTimbre.Instance.ClearInstruMenu();

        // Both stage roots and all game UI groups are switched off; callers turn on what comes
        // next.
        lvlObjList[currentStage - 1].SetActive(false);
        lvlObjListM2[currentStage - 1].SetActive(false);
        UIManagerTimbre.Instance.classicTimbreElements.SetActive(false);
        UIManagerTimbre.Instance.levelSelector.SetActive(false);
        UIManagerTimbre.Instance.ghostModeTimbreElements.SetActive(false);
    }

    private void     GlobalDataSettings(int nextLevel)
    {
        // Raises saved progress only to 2, 3 or 4, and only when higher than the current value, so
        // replaying an earlier stage never lowers it. Example: finishing stage 1 with
        // globalTimbreLevel 3 gives nextLevel 2, which changes nothing, though the save below
        // still runs.
        if (nextLevel == 2 && globalTimbreLevel < 2 && debugMode == false)
        {
            GlobalDatas.Instance.gameTimbreLevel = 2;
            globalTimbreLevel = 2;
        }
        else if (nextLevel == 3 && globalTimbreLevel < 3 && debugMode == false)
        {
            GlobalDatas.Instance.gameTimbreLevel = 3;
            globalTimbreLevel = 3;
        }
        else if (nextLevel == 4 && globalTimbreLevel < 4 && debugMode == false)
        {
            GlobalDatas.Instance.gameTimbreLevel = 4;
            globalTimbreLevel = 4;
        }

        if (debugMode == false)
            GlobalDatas.Instance.SaveGame("Timbre");
    }
    // Reset global var and Length list
    public void     ResetAndStart(bool isEnd)
    {
        // Stopping coroutines first prevents a pending AnimDelayer from playing the menu animation
        // on a cleared level.
        StopAllCoroutines();
        clearGame(); // allow gameManager to reset in current level

        UIManagerTimbre.Instance.levelSelector.SetActive(true);
        // isEnd marks a finished stage: progress for currentStage + 1 is saved, buttons are
        // relocked and the selector carousel moves by one.
        if (isEnd == true)
        {
            GlobalDataSettings(currentStage + 1);
            LevelLocker();
            UIManagerTimbre.Instance.levelSelector.GetComponent<MaskCaroussel>().MoveContentEvent(1);
        }
        UIManagerTimbre.Instance.MenuBtn.SetActive(true);
        UIManagerTimbre.Instance.LevelBtn.SetActive(false);
        UIManagerTimbre.Instance.OpenCloseCurtains(false);
    }
}
