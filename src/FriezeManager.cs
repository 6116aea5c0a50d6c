using UnityEngine;
using UnityEngine.Events;
using Assets.Scripts.Karaoke;

/// <summary>
///  L'event transmettant le mode de jeu actuel (Exploration ou Creation) aux objets abonnés
/// </summary>


[System.Serializable][HideInInspector] public class GameModeChangeEvent : UnityEvent<FriezeMode> { }


public class FriezeManager : MonoBehaviour
{
    public FriezeMode currentMode; //Enum public du mode de jeu actuel

    #region Instancing
    private static FriezeManager instance = null;

    /// <summary>
    /// Get the level controller instance
    /// </summary>
    public static FriezeManager Instance
    {
        get { return instance; }
    }
    #endregion

    #region Events
    [HideInInspector] public GameModeChangeEvent onGameModeChangeEvent; //La variable event qui va appeler les callbacks pour les objets abonnés
    #endregion

    #region UI
    [Space][SerializeField][Header("UI")] UtilsLib.ButtonSwapSprite gameModeButton; //Le bouton de switch du mode de jeu
    #endregion

    #region Base Methods
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }
    void Start()
    {
        UtilsLib.SwapSprite(gameModeButton, UtilsLib.ON); //On initialise l'état du bouton pourDébloquer par défaut
        currentMode = FriezeMode.discoveryMode;
    }
    #endregion

    /// <summary>
    /// Methode de swap entre les deux modes de jeu
    /// </summary>
    public void SwapGameMode()
    {
        //Si on est en mode Découverte
        if (currentMode == FriezeMode.discoveryMode)
        {
            currentMode = FriezeMode.gameMode;

            //On met à jour le visuel des boutons, ainsi que la variable currentMode pour le mode Jeu
            UtilsLib.SwapSprite(gameModeButton, UtilsLib.OFF);
          
        }

        //Sinon on retourne en Mode Découverte
        else if (currentMode == FriezeMode.gameMode)
        {
            currentMode = FriezeMode.discoveryMode;

            //On update les boutons UI et la variable du mode de jeu
            UtilsLib.SwapSprite(gameModeButton, UtilsLib.ON);
           
        }

        //On appelle les callbacks de l'event en attachant le mode de jeu actuel (un FriezeMode)
        onGameModeChangeEvent.Invoke(currentMode);
    }
}
