/*
 * Declares Store, a public base class with no members, which both player stores derive from.
 */
namespace Store
{
    public class Store
    {
    }
}
