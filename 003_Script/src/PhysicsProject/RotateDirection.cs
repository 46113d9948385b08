/*
 * Two rotation directions: Left is 0 and Right is 1.
 */
namespace PhysicsProject
{
    public enum RotateDirection
    {
        Left = 0,
        Right = 1,
    }
}
