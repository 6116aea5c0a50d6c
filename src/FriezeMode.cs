/// <summary>
///  Le mode de jeu de la frise : Découverte ou Jeu
/// </summary>
public enum FriezeMode { discoveryMode, gameMode }
