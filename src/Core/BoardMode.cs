/*
 * The five modes a board can be in, from Play to Create.
 */
namespace Core
{
    public enum BoardMode
    {
        Play,
        View,
        Test,
        Edit,
        Create
    }
}
