// Placeholder for the DOTween library (namespace DG.Tweening): the scripts import the namespace but call nothing
// in it, so the namespace only holds this empty internal class.
namespace DG.Tweening
{
    internal static class DOTweenPlaceholder
    {
    }
}
