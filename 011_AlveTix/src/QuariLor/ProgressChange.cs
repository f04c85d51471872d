/*
 * Declares the callback signature that receives a ProgressDescription when progress is reported.
 */
namespace QuariLor
{
    public delegate void ProgressChange(ProgressDescription progressDescription);
}
