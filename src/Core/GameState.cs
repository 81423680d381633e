/*
 * The four states of a game, from Starting to Concluded.
 */
namespace Core
{
    public enum GameState
    {
        Starting,
        Play,
        Pause,
        Concluded
    }
}
