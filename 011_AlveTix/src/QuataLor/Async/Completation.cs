/*
 * Counter shared by competing completions; a Value above zero means one has completed.
 */
namespace QuataLor.Async
{

    public class Completation
    {
        public int Value;
        public bool IsComplete => Value > 0;
    }

}
