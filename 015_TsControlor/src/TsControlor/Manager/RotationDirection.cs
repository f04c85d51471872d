/*
 * Two senses of rotation: toward increasing or toward decreasing values.
 */
namespace TsControlor.Manager
{
    public enum RotationDirection
    {
        InCrease,
        DeCrease,
    }
}
