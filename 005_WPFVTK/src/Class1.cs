/*
 * An empty public class with no members and no behavior.
 */
namespace WPF.VTK
{
    public class Class1
    {
    }
}
