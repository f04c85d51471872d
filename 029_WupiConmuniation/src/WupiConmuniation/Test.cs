/*
 * Declares an empty class Test whose constructor does nothing.
 */
namespace WupiConmuniation
{
    public class Test
    {
        public Test()
        {
        }
    }



}
