/*
 * Maps each of the 16 combinations of edges on the left, top, right and bottom to an integer
 * chosen in the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsContinuousSettings", menuName = "Physics/PhysicsContinuousSettings")]
public class PhysicsContinuousSettings : ScriptableObject
{
    [Header("四位数字分别表示：左、上、右、下的状态")]
    [Header("1表有边，0表无边")]
    public int Position0000;
    public int Position0001;
    public int Position0010;
    public int Position0011;
    public int Position0100;
    public int Position0101;
    public int Position0110;
    public int Position0111;
    public int Position1000;
    public int Position1001;
    public int Position1010;
    public int Position1011;
    public int Position1100;
    public int Position1101;
    public int Position1110;
    public int Position1111;

    /// <summary>
    /// The order makes the array index a bit mask in which left adds 1, top adds 2, right adds 4
    /// and bottom adds 8. For example, edges on the top and right (Position0110) sit at index 6.
    /// </summary>
    public int[] PositionList()
    {
        return new int[] { Position0000,
            Position1000, Position0100, Position1100, Position0010, Position1010, Position0110, Position1110,
            Position0001, Position1001, Position0101, Position1101, Position0011, Position1011, Position0111,
            Position1111};
    }
}
