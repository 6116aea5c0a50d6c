using UnityEngine;

// ReSharper disable once CheckNamespace
public class GameManager : MonoBehaviour {


	#region Instancing
	private static GameManager instance = null;

	/// <summary>
	/// Get the level controller instance
	/// </summary>
	public static GameManager Instance
	{
		get { return instance; }
	}
	#endregion


	public bool debugMode;

	#region Base Methods

	void Awake()
	{
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

	    if (GameObject.Find("GlobalDatas") != null)
	    {
	        debugMode = false;
	        GlobalDatas.Instance.LoadGame("Main");
	    }
	    else
	    {
	        debugMode = true;
	    }

	}

	// Use this for initialization
	void Start ()
	{
		UIManager uiManager = UIManager.Instance;
	    if(!debugMode)
	    {
	        if(GlobalDatas.Instance.firstTimeInApp == 1)
	        {
	            uiManager.myPanels[0].transform.Find("UIBottomCenter").transform.Find("GamePanel").GetComponent<Animator>()
	                .Play("JeuxIntroAnim");
	        }

	        if(GlobalDatas.Instance.launchingApp)
	        {
	            GlobalDatas.Instance.launchingApp = false;
	            uiManager.myPanels[0].GetComponent<Animator>().Play("MenuIntroAnimation");
	        }
        }
	}

	/// <summary>
	/// Sauvegarde si besoin puis charge la scene donnée en param.
	/// </summary>
	/// <param name="desiredScene">Scene de destination voulue</param>

	public void SceneLoader(string desiredScene)
	{
	    if (!debugMode)
	    {
	        GlobalDatas.Instance.SaveGame("Main");
        }
		GlobalDatas.Instance.LoadSceneAsync(desiredScene);

    }

	/// <summary>
	/// Ferme l'application dans le cas d'un build.
	/// </summary>

	public void Quit()
	{
		Application.Quit();
	}

	#endregion
}
