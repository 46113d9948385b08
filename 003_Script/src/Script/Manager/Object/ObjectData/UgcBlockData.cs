/*
 * Edit object data that carries a single JSON string field.
 */
namespace Script.Manager.Object.ObjectData
{
    using UgcCore.ObjectCore.Data;

    public class UgcBlockData : EditObjectData
    {
        public string json;
    }
}
