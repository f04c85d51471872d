/*
 * Base for constraints built from a BaseLenghtConstrain. Initial turns its end coordinates into
 * target differences, P2 minus P1, so Constrain must be set first; Clone gives the copy its own
 * points and Constrain.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public abstract class LenghtConstrain : TNAppendConstrain
    {
        public BaseLenghtConstrain Constrain { get; set; }

        public double dNRestrict { get; set; }

        public double dERestrict { get; set; }

        public double dZRestrict { get; set; }

        public virtual void Initial()
        {
            // E.g. P1N 100.000 and P2N 250.500 give dNRestrict 150.500.
            this.dNRestrict = this.Constrain.P2N - this.Constrain.P1N;
            this.dERestrict = this.Constrain.P2E - this.Constrain.P1E;
            this.dZRestrict = this.Constrain.P2Z - this.Constrain.P1Z;
        }

        public override TNAppendConstrain Clone()
        {
            TNAppendConstrain baseClone = base.Clone();
            baseClone.P1 = base.P1.Clone();
            baseClone.P2 = base.P2.Clone();
            (baseClone as LenghtConstrain).Constrain = (this.Constrain.Clone() as BaseLenghtConstrain);
            return baseClone;
        }
    }
}
