// Stand-in for Unity UI Extensions' FlowLayoutGroup (third-party package, namespace UnityEngine.UI.Extensions). The
// game only looks for it on an object; laying its children out is left out, as in the other layout groups here.
namespace UnityEngine.UI.Extensions
{
    public class FlowLayoutGroup : LayoutGroup { }
}
