/*
 * Declares an empty subclass that takes all its behavior from I2BasePersistentStorage.
 */
namespace I2.Loc
{
    public class I2CustomPersistentStorage : I2BasePersistentStorage
    {

    }
}
