/*
 * Checks control-point stability for one station by fitting a seven-parameter Bursa transformation
 * between two observation epochs. Both epochs' observations are turned into N/E/Z coordinates and
 * paired by point name. The current epoch is the source and the base epoch is the target. After
 * the fit, each paired point's scaled residual distance becomes a move rank in units of the fit's
 * unit-weight error.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using QuariLor;
using QuariLor.CoorConvert;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TMOS_BLL.DataBrowseBLL.CheckControlPoint
{
    public class CheckCpByLinearAlgerbra
    {
        public event Action<string, object> LogBroadCastEvent;
        /// <summary>
        /// With no subscriber the message is dropped; otherwise CRLF is appended and this instance
        /// is the sender.
        /// </summary>
        void Log(string str)
        {
            if (LogBroadCastEvent != null)
            {
                LogBroadCastEvent(str + "\r\n", this);
            }
        }
        /// <summary>
        /// Returns false, with moveRanks left empty, when fewer than three points are common to
        /// both epochs or when the fit throws.
        /// </summary>
        public bool CalOneStMoveRange(List<BaseAdjData> baseCycs, List<BaseAdjData> CalCycs,bool setBase,out List<MoveRank> moveRanks)
        {//一测站的方向观测数据
            moveRanks = new List<MoveRank>();
            // Aligning comes first because the coordinates below are computed from dAvgHar, which
            // SetAngs rewrites in place.
            if (setBase)
            {
                CheckCpByVector.SetAngs(baseCycs, CalCycs);
            }
            baseCycs.ForEach(c =>AngCoordCaculater.CulCoordinate(c, c.TargetHeight, c.dAvgSD, c.dAvgHar, c.dAvgVar,null));
            CalCycs.ForEach(c =>AngCoordCaculater.CulCoordinate(c, c.TargetHeight, c.dAvgSD, c.dAvgHar, c.dAvgVar, null));
            List<BaseAdjData> pBaseCycs = new List<BaseAdjData>();
            List<BaseAdjData> pCalCycs = new List<BaseAdjData>();
            foreach (var bp in baseCycs)
            {
                // A base point whose name occurs more than once in CalCycs pairs only with the
                // first match.
                var tp = CalCycs.Find(p => p.POINT_NAME == bp.POINT_NAME);
                if (tp!=null)
                {
                    pBaseCycs.Add(bp);
                    pCalCycs.Add(tp);                    
                }                
            }
            
            // Three common points is the minimum the seven-parameter fit is allowed to run on
            // here.
            if (pCalCycs.Count<3)
            {
                Log(FormatHelper.GetWord("ControlPoint4E2A6570"));
                return false;
            }
            List<PCommonCoord> pCommonCoords = new List<PCommonCoord>();
            foreach(var bp in pBaseCycs)
            {
                var tp = pCalCycs.Find(t => t.POINT_NAME == bp.POINT_NAME);
                pCommonCoords.Add(new PCommonCoord()
                {
                    POINT_NAME = tp.POINT_NAME,
                    SourceX = tp.N,
                    SourceY = tp.E,
                    SourceZ = tp.Z,
                    TargetX = bp.N,
                    TargetY = bp.E,
                    TargetZ = bp.Z,                    
                });
            }
            SevenParameter sp;
            try
            {
                // Any exception from the fit is swallowed and reported only as a false result.
                QuariLor.CoorConvert.SevenParmeterTool.PreciseSevenParameterAdjustment(pCommonCoords.ToList<CommonCoord>(), out sp);
                Log(FormatHelper.GetWord("Bursa_Seven_Parameters_title"));
                Log(string.Format(FormatHelper.GetWord("CheckControllerMovementResultFormat"), sp.dx
                    , sp.dy, sp.dz, sp.α, sp.β, sp.γ, sp.k, sp.sqrt_vpv_r*1000));
            }
            catch
            {
                return false;
            }
            Log(FormatHelper.GetWord("Bursa_seven_parameter_residual_Title"));
            // ToArray copies references, so the loop below reads TargetX/Y/Z from the same
            // PCommonCoord objects handed to the transformation.
            var culCP = pCommonCoords.ToArray();
            QuariLor.CoorConvert.SevenParmeterTool.LargeAnlge_CulCoordBySevenParam(sp, culCP);
            foreach(var cp in pCommonCoords)
            {                    
                var bp = pBaseCycs.Find(c => c.POINT_NAME == cp.POINT_NAME);
                var dx = (cp.TargetX - bp.N)*1000;
                var dy=(cp.TargetY-bp.E)*1000;
                var dz = (cp.TargetZ - bp.Z)*1000;
                var moveR = new MoveRank() { POINT_NAME = cp.POINT_NAME, Level = Math.Sqrt(dx * dx + dy * dy + dz * dz) };
                // Dividing by 1000 undoes the scaling, so Rank counts unit-weight errors,
                // truncated. For example, a Level of 6 with sqrt_vpv_r 0.002 gives 6/1000/0.002 =
                // 3, shown as three stars.
                moveR.Rank = (int)(moveR.Level / 1000 / sp.sqrt_vpv_r);
                moveR.Description = new string('☆', (int)moveR.Rank);
                moveRanks.Add(moveR);
                Log(string.Format(FormatHelper.GetWord("PointNEZResidualAndDistanceResidualFormat"),cp.POINT_NAME,dx,dy,dz,moveR.Level));
            }
            return true;
        }
        /// <summary>
        /// Carries the point name so transformed coordinates can be matched back to their base
        /// observations.
        /// </summary>
        class PCommonCoord:CommonCoord
        {
            public string POINT_NAME { get; set; }
        }
        /// <summary>
        /// Each value is written with three decimals and a trailing space, each row ends in CRLF,
        /// and one more CRLF follows the last row.
        /// </summary>
        string displayTranMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double> A)
        {
            string str = FormatHelper.GetWord("Empty");
            for (int i = 0;i<A.RowCount;i++)
            {
                for (int j = 0; j < A.ColumnCount; j++)
                {
                    str += A[i, j].ToString("F3") + " ";
                }
                str += "\r\n";
            }
            return str+"\r\n";
        }
        
    }
}
