// Library stand-in: DOTween (DG.Tweening); src only imports the namespace.
namespace DG.Tweening
{
    internal static class Placeholder { }
}
