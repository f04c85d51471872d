/*
 * Infers coordinates for one cycle of traverse observations and exposes this as a string-in,
 * result-out API. CalOneCycDatas logs the control points and raw data, then groups the
 * observations into traverses. It feeds them, with corrections and 3D coordinate-difference
 * constraints, to the inferor. It then copies the approximate values into the cycle's records and
 * adds records for other known points. CalTraverse parses polar-format text, runs that path,
 * writes the collected log to a file and flattens the records into unique coordinates.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    [CalMethodDescription("CoordinateInfer", IsEnableCulVerByCoordDirectly = true,
      IsCalVerByAdjustor = false, IsNeedCheckStCount = true,
      Index = 1, AjdustorClass = typeof(TraverInferCalculator))]
    public class TraverInferCalculator : IAdjust
    {
        /// <summary>
        /// Base directions copied into every inference input that CalOneCycDatas builds.
        /// </summary>
        public List<string> SpecifiedBaseDirs { get;  } = new List<string>();


        public bool IsLogDetail { get; set; }
        public event Action<string, object> AdjustLogMsgEvent;
        public event ProgressChange OnProgressChanged;
        public CommonExecuteResult FinnalProcess(IEnumerable<CulCyc> cycs)
        {
            return CommonExecuteResult.Success;
        }

        public CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input)
        {
            var res = new CommonExecuteResult<TMOSTotalAdjResultPackage>();
            var package = new TMOSTotalAdjResultPackage(input);
            res.Content = package;
            var cacedCycDatas = package.Results;

            // All later steps read observations, approximate values, precisions, constraints and
            // corrections from this package.
            var epp = input.GetPackage();
            // Both messages are raised before any calculation, so they reach the log even if
            // sorting or inference fails.
            AdjustLogMsgEvent?.Invoke(BaseAdjustor.DisplayCpInfo(epp.CycApproValues.Where(t => t.IsControlPoint).ToList()), this);

            AdjustLogMsgEvent?.Invoke(BaseAdjustor.DiplayOrglData(epp.CycDatas), this);

            CTraverseSorter Tsorter = new CTraverseSorter()
            {
                MsgBroadCast = (msg, s) => 
                {
                    this.AdjustLogMsgEvent?.Invoke(msg,this);
                },
            };
            // Only control points among the approximate values are passed to the sorter as known
            // points.
            var traverseDatas = Tsorter.GetTraverseDatas(
                epp.CycDatas, epp.CycApproValues.Where(m => m.IsControlPoint),
                epp.StPrecisions, epp.AppendConstrains, epp.CenteringCorrections);
            TraverseInferInput traverseInput = new TraverseInferInput(traverseDatas, epp.CycApproValues);
            traverseInput.TraverseInferParmeter = input.CalParam;
            traverseInput.SpecifiedBaseDirs.AddRange(this.SpecifiedBaseDirs);
            traverseInput.HdVdHarCorrections.AddRange(epp.HdVdHarCorrections);
            traverseInput.CenteringCorrionts.AddRange(epp.CenteringCorrections);
            // Only ThreeDCoordDiffConstrain items are kept here; the full set of append
            // constraints goes only to the sorter.
            traverseInput.CoordDiffConstrains.AddRange(epp.AppendConstrains.Where(t => t is ThreeDCoordDiffConstrain).Select(t => t as ThreeDCoordDiffConstrain));
            var infer = new TraverseNetInferor();
            infer.AdjustLogMsgEvent += (s) =>
              {
                  AdjustLogMsgEvent?.Invoke(s, this);
              };

            var res2 = infer.InferApproximateValues(traverseInput);
            // On failure IsSuccess stays false and the records are left unchanged.
            if (!res2.IsSuccess)
            {
                res.InnerException = res2.InnerException;
                return res;
            }

            // Coordinates are read from epp.CycApproValues after inference, matched by point name,
            // and records with no match are skipped. The projected and no-projection fields get
            // the same values.
            foreach (var baseCycData in input.UnAdjustCycData)
            {
                var and = epp.CycApproValues.Find(p => p.POINT_NAME == baseCycData.POINT_NAME);
                if (and == null)
                {
                    continue;
                }
                baseCycData.N_NoProjection = and.N;
                baseCycData.E_NoProjection = and.E;
                baseCycData.Z_NoProjection = and.Z;
                baseCycData.N = and.N;
                baseCycData.E = and.E;
                baseCycData.Z = and.Z;
                // The N accuracy goes to AccX and the E accuracy to AccY; SetValue reads them back
                // in that order when it outputs.
                baseCycData.AccX = and.NPrioriAccuracy;
                baseCycData.AccY = and.EPrioriAccuracy;
                baseCycData.AccZ = and.ZPrioriAccuracy;
            }
            DirectionNetAdjustor.CorrectAng(input.UnAdjustCycData, epp.CycApproValues);
            AdjustorTool.ContractToSp(input.UnAdjustCycData, input.Csps);
            // The first record's cycle number is reused for the added points, so the input must
            // hold at least one record.
            var thisCyc = input.UnAdjustCycData[0].CYC;
            foreach (var item in input.UnAdjustCycData)
            {
                cacedCycDatas.Add(item);
            }

            // Each approximate-value point without an observed record is added if it exists in
            // Csps; points missing from Csps are dropped.
            foreach (var p in epp.CycApproValues)
            {
                if (!cacedCycDatas.Exists(t => t.POINT_NAME == p.POINT_NAME))
                {
                    var csp = input.Csps.FirstOrDefault(t => t.POINT_NAME == p.POINT_NAME);
                    if (csp == null)
                    {
                        continue;
                    }
                    cacedCycDatas.Add(new CulCyc(p)
                    {
                        PointId = csp.ID,
                        CYC =thisCyc,
                    });
                }
            }
            res.IsSuccess = true;
            return res;
        }

        public static TraverseInferApiResult CalTraverse(string content, string logFile)
        {
            TraverseInferApiResult res = new TraverseInferApiResult();
            AdjustInput input = new AdjustInput();
            var readRes = input.ReadFromString(new ResultDataSaveToPolarAPIFormat(), content);
            if (!readRes.IsSuccess)
            {
                res.isSuccess = false;
                res.errorMsg = readRes.ErrorMessage;
                return res;
            }
            // Sets NezCombAdj on every API call, whatever the parsed text specified.
            input.CalParam.NezCombAdj = true;
            var logger = new StringBuilder(10000);
            var adjustor = new TraverInferCalculator() { IsLogDetail = true };
            // Every log message from the calculator and the inferor is gathered here and written
            // to one file.
            adjustor.AdjustLogMsgEvent = (msg,_) =>
              {
                  logger.Append(msg);
              };
            var r = adjustor.CalOneCycDatas(input);
            res.log = logFile;
            // The log file is written before the result is checked, so it exists even when
            // inference fails. A write failure only sets errorMsg. A later calculation failure
            // overwrites that message, and on success isSuccess is still true with the message
            // kept.
            var z=AlveTix.FileHelper.CreateFile(logFile, logger.ToString());
            if (!z.IsSuccess)
            {
                res.errorMsg = "写日志错误：" + z.ErrorMessage;
            }
            if (!r.IsSuccess)
            {
                res.isSuccess = false;
                res.errorMsg = r.ErrorMessage;
                return res;
            }
            res.SetValue(r.Content.Results);

            res.isSuccess = true;
            return res;
        }

        public static void Test()
        {
           var file= @"C:\D\galreren\TMOS\资料\极坐标API\P1.pol";
            var content = System.IO.File.ReadAllText(file);
            // The log goes beside the input file, with the same name and a .txt extension.
            string log = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(file), System.IO.Path.GetFileNameWithoutExtension(file) + ".txt");
            CalTraverse(content, log);
        }
    }

    public class TraverseInferApiResult
    {
        public bool isSuccess { get; set; }
        public string errorMsg { get; set; }
        public string log { get; set; }
        public coordinate[] coordinates { get; set; }
        public class coordinate
        {
            public string PointName { get; set; }
            /// <summary>
            /// 米
            /// </summary>
            public double N { get; set; }
            /// <summary>
            /// 米
            /// </summary>
            public double E { get; set; }
            /// <summary>
            /// 米
            /// </summary>
            public double Z { get; set; }
            public double NAcc { get; set; }
            public double EAcc { get; set; }
            public double ZAcc { get; set; }
        }

        /// <summary>
        /// Keeps the first record for each point name and skips later duplicates; for example,
        /// records A, B, A give two coordinates, A then B.
        /// </summary>
        public void SetValue(List<CulCyc> culCycs)
        {
            List<string> l = new List<string>(culCycs.Count);
            var res = new List<coordinate>(culCycs.Count);
            foreach (var item in culCycs)
            {
                if (l.Contains(item.POINT_NAME))
                {
                    continue;
                }
                l.Add(item.POINT_NAME);
                res.Add(new coordinate
                {
                    N = item.N,
                    E = item.E,
                    Z = item.Z,
                    NAcc = item.AccX,
                    EAcc = item.AccY,
                    ZAcc = item.AccZ,
                    PointName = item.POINT_NAME
                });
            }
            this.coordinates = res.ToArray();
        }
    }
}
