/*
 * Holds the quadratic-surface coefficients a to f and the sample means used as the origin.
 * GetZValue shifts x and y by those means and sums the six terms, ignoring defaultZ.
 */
namespace QuariLor.SurfaceFitting
{
    public class SquareSurfaceParmeter : ISurfaceParmeter
    {
        
            public double a; public double b;public double c;public double d;public double e;public double f;
        public double avgX;public double avgY;
        public string Description
        {
            get
            {
               return string.Format("ax + by + cx² + dy² + exy + f = z\r\n a = {0:F2}, b = {1:F2}, c = {2:F2}, d = {3:F2}, e = {4:F2}, f = {5:F2}",
                    a,b,c,d,e,f);
            }
        }

        public LQSurfaceFitMethod LQSurfaceFitMethod { get; } = LQSurfaceFitMethod.Square;

        public double GetZValue(double x,double y,double defaultZ=0)
            {
            // x is offset by the E mean and y by the N mean, matching the fit.
            x -= avgX;y-= avgY;
            return a * x + b * y + c * x * x + d * y * y + e * x * y + f;
        }
    }
    
}
