/*
 * Pooled object contract exposing a Free call and an IsCollected flag.
 */
namespace AlveTix.OtherModel
{
    public interface IPoolObject<T>
    {
        bool IsCollected { get; }
        void Free();
    }
}
