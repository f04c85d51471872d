/*
 * A 2D point that is taken from and returned to one shared object pool. The pool is built once in
 * the static constructor. The private constructor leaves Allocate as the only way to get an
 * instance from outside the class, and Free hands the instance back.
 */
using AlveTix.OtherModel;

namespace TsControlor.Model
{
    class PointXY : IPoolObject<PointXY>
    {
        static ObjectPool<PointXY> objectPool;
        public bool IsCollected { get; set; }
        public double X { get; set; }
        public double Y { get; set; }

        PointXY() { } static PointXY()
        {
            objectPool = new ObjectPool<PointXY>(() =>
            {
                return new PointXY();
            }, 6000);
        }
        public void Free()
        {
            // IsCollected makes Free idempotent: a second call returns early, so the same instance
            // is not pushed into the pool twice.
            if (this.IsCollected) return;
            this.IsCollected = true;
            objectPool.Free(this);
        }

        public static PointXY Allocate()
        {
            return objectPool.Allocate();
        }
    }
}
