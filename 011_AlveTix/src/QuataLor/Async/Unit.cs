/*
 * Value type with a single value, used as the result type when an operation has nothing to return;
 * all instances are equal.
 */
namespace QuataLor.Async
{
    public readonly struct Unit : System.IEquatable<Unit>
    {
        public static readonly Unit Value = new Unit();

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

}
