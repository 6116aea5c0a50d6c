/*
 * Holds scene-wide state: whether a GlobalDatas object exists, the page to open first, and which
 * SoundPlayer is playing. Its Awake must run before UIManagerContexte's, which reads loadedPage.
 * SoundPlayer, Popin and UIManagerContexte read and clear currentPlaying.
 */
using UnityEngine;

public class GameManagerContexte : MonoBehaviour
{
    private static GameManagerContexte instance = null;

    public bool debugMode;
    public int loadedPage;

    public SoundPlayer currentPlaying;

    public static GameManagerContexte Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;

        // With no object named GlobalDatas the scene runs on its own: debug mode is set, page 1
        // opens, and SceneLoader does nothing.
        if (GameObject.Find("GlobalDatas") != null)
        {
            debugMode = false;
            GlobalDatas.Instance.LoadGame("Context");
        }
        else
        {
            debugMode = true;
        }

        if (!debugMode)
        {
            loadedPage = (int)GlobalDatas.Instance.loadedContext;
        }
        else
        {
            loadedPage = 1;
        }
    }

    void Start()
    {
    }

    void Update()
    {

    }

    public void SceneLoader(string desiredScene)
    {
        if (!debugMode)
        {
            GlobalDatas.Instance.SaveGame("Context");
            GlobalDatas.Instance.LoadSceneAsync(desiredScene);
        }
    }
}
