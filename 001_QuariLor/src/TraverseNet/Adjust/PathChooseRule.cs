/*
 * Four path selection options, numbered 0 to 3 in declaration order.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public enum PathChooseRule
    {
        CloseFirst,
        LenghtFirst,
        Auto,
        IterationForLenth
    }
}
