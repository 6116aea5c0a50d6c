/*
 * Holds saved progress, the fade and loading screen used between scenes, and the data for the
 * flower loading animation, as one instance kept across scene changes. An async scene change
 * chains tween callbacks. The overlay fades in, the loading screen is shown and the overlay fades
 * out, and the flowers run while the scene loads. It then fades in again, hides the loading screen
 * and fades out onto the new scene. isFading, currentFadeType and sceneToLoad carry the state
 * between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Karaoke;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class GlobalDatas : MonoBehaviour {
    #region Instancing

    private static GlobalDatas instance = null;

    /// <summary>
    /// Get the level controller instance
    /// </summary>
    /// 
    public static GlobalDatas Instance
    {
        get { return instance; }
    }

    #endregion
    
    #region BASE METHODS
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        StartCoroutine(InitMicrophone());
    }

    IEnumerator InitMicrophone()
    {
        // Waits for the permission prompt to finish before reading the answer; the result is only
        // logged.
        yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
        if (Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            print("LANCEMENT : Utilisation du microphone autorisée");
        }
        else
        {
            print("LANCEMENT : Utilisation du microphone refusée");
        }
    }
    #endregion


    #region SAVING // LOADING

    [Header("GLOBAL DATAS")]
    [Header("GLOBAL APPLICATION")]
    public float firstTimeInApp;

    public bool launchingApp;
    public float loadedContext;

    [Header("JEU DE TIMBRE")]
    public float gameTimbreLevel;

    public string previousScene;
    #endregion

    #region ASYNC SCENE MANAGMENT
    [SerializeField][Header("Async Loading Scene")] private GameObject loadingSceneObject;
    [SerializeField] private Slider loadingSlider;
    IEnumerator myAsyncSceneLoading;

    [SerializeField] Image fadeImage;
    Tweener fadeTween;
    [SerializeField] float timeFade;
    private FadeType currentFadeType;
    string sceneToLoad;
    AsyncOperation async;

    bool isFading;
    #endregion

    #region ANIMATION LOADING
    [Space][Header("[ ANIMATION LOADING ]")] [SerializeField] private RectTransform m_flowerContainer;
    [SerializeField] private FlowerLoading m_flowerLoading_1;
    [SerializeField] private FlowerLoading m_flowerLoading_2;
    private float m_offsetAnimatedImage;
    public float flowerTime_Out;
    public float flowerTime_In;
    int m_lastSpriteIndex;
    #endregion

    [Space][SerializeField] private List<Sprite> m_listImageFlowers = new List<Sprite>();
    #region BASE METHODS

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        loadingSceneObject.SetActive(false);

        DontDestroyOnLoad(this.gameObject);
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }

        // Half the first flower's width, used by GetRandomPos as a margin from each edge of the
        // container.
        m_offsetAnimatedImage = m_flowerLoading_1.GetComponent<RectTransform>().rect.width / 2f;

        // Flower 2 waits this long before its first cycle, and both flowers wait it after each
        // cycle. With flowerTime_In 1 and flowerTime_Out 1 it is 1.6 s, so flower 2 first appears
        // 0.4 s before flower 1 finishes fading out.
        var logoAnimDuration = flowerTime_In + flowerTime_Out - 0.4f;
        m_flowerLoading_2.delayStart = logoAnimDuration;
        m_flowerLoading_2.delayEnd = logoAnimDuration;
        m_flowerLoading_1.delayEnd = logoAnimDuration;
    }

    #endregion

    #region SAVING // LOADING
    public void SaveGame(string currentScene)
    {
        
        // Only "Main" and "Timbre" write keys; every other name, the listed ones included, writes
        // nothing.
        switch (currentScene)
        {
            case ("Main"):             

                PlayerPrefs.SetFloat("firstTimeInApp", firstTimeInApp);
                PlayerPrefs.SetFloat("loadedContext", loadedContext);


                break;

            case ("Karaoke"):


                break;

            case ("Contexte"):


                break;

            case ("Quizz"):


                break;

            case ("Timbre"):

                PlayerPrefs.SetFloat("gameTimbreLevel", gameTimbreLevel);

                break;

            default:

                break;
        }
    }

    public void LoadGame(string currentScene)
    {
        this.previousScene = currentScene;
        switch (currentScene)
        {
            case ("Main"):

                if (!PlayerPrefs.HasKey("firstTimeInApp"))
                {
                    firstTimeInApp = 0;
                }
                else
                {
                    firstTimeInApp = PlayerPrefs.GetFloat("firstTimeInApp");
                }


                if (!PlayerPrefs.HasKey("loadedContext"))
                {
                    loadedContext = 0;
                }
                else
                {
                    loadedContext = PlayerPrefs.GetFloat("loadedContext");
                }


                break;

            case ("Karaoke"):


                break;

            case ("Contexte"):


                break;

            case ("Quizz"):


                break;

            case ("Timbre"):

                if (!PlayerPrefs.HasKey("gameTimbreLevel"))
                {
                    gameTimbreLevel = 1;
                }
                else
                {
                    gameTimbreLevel = PlayerPrefs.GetFloat("gameTimbreLevel");
                }




                break;

            default:

                break;
        }

    }

    public void ResetDatas()
    {
        // Clears every stored key but leaves the in-memory fields as they are until the next
        // LoadGame restores the defaults.
        PlayerPrefs.DeleteAll();
    }
    #endregion

    #region Scene Managment
    /// <summary>
    /// Loads at once with no fade or loading screen, and hides both overlays; AppLauncher uses it
    /// for the first scene.
    /// </summary>
    public void LoadSceneSync(string desiredScene)
    {
        Resources.UnloadUnusedAssets();

        sceneToLoad = desiredScene;
        loadingSceneObject.SetActive(false);
        SceneManager.LoadScene(sceneToLoad);
        fadeImage.gameObject.SetActive(false);
    }

    public void LoadSceneAsync(string desiredScene)
    {
        // A call that arrives while a fade tween is running is dropped.
        if (isFading) return;
        Resources.UnloadUnusedAssets();

        sceneToLoad = desiredScene;
        fadeImage.gameObject.SetActive(true);
        DoFade(true, OnCompleteFadeTween);
    }

    void DoFade(bool pState, TweenCallback pOnCompleteAction)
    {
        isFading = true;

        // When pState is true the overlay goes from transparent to opaque (FadeType.In); when it
        // is false it goes from opaque to transparent. Each tweened value is passed to
        // FadeTweenProgress as the alpha.
        float fromValue = (pState == true) ? 0 : 1;
        float endValue = (pState == true) ? 1 : 0;
        currentFadeType = (pState == true) ? FadeType.In : FadeType.Out;

        fadeTween = DOVirtual.Float(fromValue, endValue, timeFade, FadeTweenProgress).OnComplete(pOnCompleteAction);
    }

    void FadeTweenProgress(float pProgress)
    {
        fadeImage.color = UtilsLib.ChangeAlphaPicture(fadeImage.color, pProgress);
    }

    void OnCompleteFadeTween()
    {
        isFading = false;

        // Only fade-ins end here. The first, with a scene pending, reveals the loading screen. The
        // one after loading, with sceneToLoad cleared, fades out onto the new scene.
        if (currentFadeType == FadeType.In && sceneToLoad != null)
        {
            loadingSlider.value = 0;
            loadingSceneObject.SetActive(true);
            DoFade(false, OnLoadingScreenComplete);
        }
        else
        {
            // Pins the alpha at fully opaque so the fade-out starts from a covered screen while
            // the loading screen is hidden behind it.
            fadeImage.color = UtilsLib.ChangeAlphaPicture(fadeImage.color, 1);
            DoFade(false, OnLoadComplete);
            loadingSceneObject.SetActive(false);
        }
    }

    void OnLoadingScreenComplete()
    {
        isFading = false;
        LaunchAnimationLoading();
        myAsyncSceneLoading = AsyncSceneLoading(sceneToLoad);
        StartCoroutine(myAsyncSceneLoading);
    }

    void OnLoadComplete()
    {
        StopAnimationLoading();
        isFading = false;
        fadeImage.gameObject.SetActive(false);
    }

    IEnumerator AsyncSceneLoading(string pSceneToLoad)
    {
        async = SceneManager.LoadSceneAsync(pSceneToLoad);

        while (!async.isDone)
        {
            // For scene loads this progress stays below 1 until the scene activates, hence the
            // explicit 1 after the loop.
            loadingSlider.value = async.progress;
            yield return null;
        }

        loadingSlider.value = 1;
        DoFade(true, OnCompleteFadeTween);
        // Cleared after the fade-in has started, so that when this fade-in completes,
        // OnCompleteFadeTween takes its else branch.
        sceneToLoad = null;
    }
    #endregion

    #region ANIMATION LOADING
    void LaunchAnimationLoading()
    {
        m_flowerLoading_1.StartAnimation();
        m_flowerLoading_2.StartAnimation();
    }

    void StopAnimationLoading()
    {
        m_flowerLoading_1.StopAnimation();
        m_flowerLoading_2.StopAnimation();
    }

    public Vector2 GetRandomPos()
    {
        // Example: an 800 by 600 container with a flower 200 wide gives x between 100 and 700 and
        // y between 100 and 500.
        return new Vector2(Random.Range(m_offsetAnimatedImage, m_flowerContainer.rect.width - m_offsetAnimatedImage), Random.Range(m_offsetAnimatedImage, m_flowerContainer.rect.height - m_offsetAnimatedImage));
    }

    public Sprite GetRandomSprite()
    {
        var index = Random.Range(0, m_listImageFlowers.Count);
        
        // With more than one sprite, draws again until the index differs from the last pick. The
        // last index starts at 0, so the first pick is never 0 in that case.
        while (m_listImageFlowers.Count > 1 && m_lastSpriteIndex == index)
        {
            index = Random.Range(0, m_listImageFlowers.Count);
        }

        m_lastSpriteIndex = index;

        return m_listImageFlowers[index];
    }
    #endregion

    private enum FadeType
    {
        In,
        Out
    }
}
