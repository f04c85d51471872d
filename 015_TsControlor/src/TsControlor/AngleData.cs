/*
 * Holds one on-screen angle reading: horizontal and vertical angles kept both as degree numbers
 * and as text, two incline values, and the ExecuteResult that came with them. Each filled
 * constructor starts from one form, numeric degrees or angle text, and derives the other through
 * conversion extension methods.
 */
using QuariLor;
using TsControlor.CMD;

namespace TsControlor
{
    /// <summary>
    /// 角度数据 画面上
    /// </summary>
    public class AngleData
    {
        public double CrossIncline { get; set; }
        public double LengthIncline { get; set; }

        public double Har { get; set; }
        public double Var { get; set; }
        public string sHar;
        public string sVar;
        public ExecuteResult ER { get; set; }

        public AngleData()
        {

        }

        public AngleData(ExecuteResult ER, double Har, double Var, double CrossIncline, double LengthIncline)
        {
            this.ER = ER;
            this.Har = Har;
            this.Var = Var;
            this.sHar = this.Har.DegreeAngToStringAng();
            this.sVar = this.Var.DegreeAngToStringAng();
            this.CrossIncline = CrossIncline;
            this.LengthIncline = LengthIncline;
        }

        public AngleData(ExecuteResult ER, string sHar, string sVar, double CrossIncline, double LengthIncline)
        {
            this.ER = ER;
            // An empty text angle is stored as "0.0000", so the displayed text is never blank.
            this.sHar = sHar == "" ? "0.0000" : sHar;
            this.sVar = sVar == "" ? "0.0000" : sVar;
            this.Har = sHar.ParseAngleToDegree();
            this.Var = sVar.ParseAngleToDegree();
            this.CrossIncline = CrossIncline;
            this.LengthIncline = LengthIncline;
        }

    }
}
