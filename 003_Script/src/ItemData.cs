/*
 * Serializable row for an item: Id, icon and resource paths, TypeID, Name, Des, and whether it
 * NeedSlot along with its SlotName.
 */
using Script.Manager.Config.ConfigData;
using System;
using static Script.Manager.Config.ConfigData.ConfigObject;

[Serializable()]
public class ItemData
{
    public int Id;
    public string IconPath;
    public string ResPath;
    public int TypeID;
    public string Name;
    public string Des;
    public bool NeedSlot;
    public string SlotName;
}
