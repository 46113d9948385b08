/*
 * Level library panel that adds nothing to CommonPanel and takes all its behaviour from it.
 */
using Script.UILogic.Common;

namespace Script.UI.LevelLib
{
    public class LevelLibPanel : CommonPanel
    {
    }
}
