namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// Coefficients of the cubic surface, with the mean x and y used for centring.
    /// </summary>
    public class TripleSurfaceParmeter : ISurfaceParmeter
    {
        /// <summary>
        /// zb = axb + byb + cxb² +  dyb² + exbyb+fxb³+gyb³+hxb²yb+iyb²xb + j
        /// </summary>
        public double a; public double b; public double c; public double d; public double e; public double f;
        public double g; public double h; public double i; public double j;
        public double avgX; public double avgY;
        public string Description
        {
            get
            {
                return string.Format("ax + by + cx² + dy² + exy + fx³ + gy³ + hx²y + iy²x + j = z\r\n a = {0:F2}, b = {1:F2}, c = {2:F2}, d = {3:F2}, e = {4:F2}, f = {5:F2}, g = {6:F2}, h = {7:F2}, i = {8:F2}, j = {9:F2}",
                    a, b, c, d, e, f,g,h,i,j);
            }
        }
        /// <summary>
        /// Reports Triple as its method type, so a fit with this method gives the cubic surface again.
        /// </summary>
        public LQSurfaceFitMethod LQSurfaceFitMethod { get; } = LQSurfaceFitMethod.Triple;
        /// <summary>
        /// Expects uncentred x and y; the means are subtracted here, and defaultZ is never used.
        /// </summary>
        public double GetZValue(double x, double y, double defaultZ = 0)
        {
            x -= avgX;y-= avgY;
            return a * x + b * y + c * x * x + d * y * y + e * x * y + f*x*x*x + g * y * y * y + h * x * x * y + i * y*y*x + j;

        }
    }
    
    
}
