/*
 * Declares OtherPlayerStore as a Store subclass that adds no members of its own.
 */
namespace Store
{
    public class OtherPlayerStore : Store
    {
    }
}
