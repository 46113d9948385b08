/*
 * UI resource table row; it adds nothing to the base fields.
 */
using System;

namespace UgcCore.ResourcesCore
{
    [Serializable]
    public class UIResourceItemData:ResourceItemData
    {
    }
}
