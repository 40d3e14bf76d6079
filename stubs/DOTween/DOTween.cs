// Stand-in for DOTween (DG.Tweening; the tween library is not here): src/ (KeysSticker) imports the
// namespace and calls none of it, so the class is here only for the import to resolve.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
