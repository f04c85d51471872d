/*
 * Generic base that holds a visual of type T, set at construction or by subclasses.
 */
namespace MyUiLibrary
{
    /// <summary>
    /// 行为器泛型类.
    /// </summary>
    public class Actor<T>
    {
        public T ActorVisual { get; protected set; }

        public Actor(T actorVisual)
        {
            ActorVisual = actorVisual;
        }
    }
}
