/*
 * Panel-editable spring data with bounce height, reset delay and move speed, defaulting to 50, 0
 * and 10.
 */
using Script.Interfaces;
using Script.Manager.Object.ObjectData;


namespace Script.Module.Object.ObjectData
{
    [global::System.Serializable]
    public class SuperSpringData : CollidableObjectData, IPanelEditableData
    {
        public float bounceHeight = 50;
        public float resetDelay;
        public int moveSpeed = 10;
        
    }
}
