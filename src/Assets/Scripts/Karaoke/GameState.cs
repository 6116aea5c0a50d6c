/*
 * Names three states a game can be in: iddle, Playing and Paused.
 */
namespace Assets.Scripts.Karaoke
{
    public enum GameState { iddle, Playing, Paused }
}
