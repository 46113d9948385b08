/*
 * Block data with a content id and a side flag byte whose low four bits start set.
 */
using System;
using Newtonsoft.Json;

namespace Script.Manager.Object.ObjectData
{
    public class ContinuousBlockData :Script.Module.Object.ObjectData.BlockData
    {
        public int ContentId = 0;
       
        public byte SideFlag = 0xf;
    }
}
