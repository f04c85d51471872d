/*
 * Callback signature that reports progress through a ProgressDescription argument.
 */
namespace QuariLor
{
    public delegate void ProgressChange(ProgressDescription progressDescription);
}
