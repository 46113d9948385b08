/*
 * Panel-editable boss block data kept as a JSON string plus a version number.
 */
using Newtonsoft.Json;

namespace Script.Manager.Object.ObjectData
{
    public class BossBlockJsonData : CollidableObjectData, Script.Interfaces.IPanelEditableData
    {
        public string json;
        public int ver = 1;
    }
}
