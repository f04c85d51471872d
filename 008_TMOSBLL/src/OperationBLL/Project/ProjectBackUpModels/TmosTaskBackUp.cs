/*
 * Stores a measurement task's settings for backup as plain values, with integer codes for enums
 * and numeric IDs for references. ToTmosTask rebuilds a TMOSTask by copying each value across.
 * Along the way it casts the codes to their enums, turns IDs into strings and renames many flags.
 * The property initializers supply values for any setting that was not filled in.
 */
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class TmosTaskBackUp
    {
        /// <summary>
        /// Builds the task from this instance's values, passing Name both to the constructor and to
        /// TaskName.
        /// </summary>
        public TMOSTask ToTmosTask()
        {
            TmosTaskBackUp t = this;
            // Integer fields are cast to their enums without range checks, so an undefined code
            // still yields an enum value. BaseDirId and SettingId become strings through ToString,
            // so the default -1 becomes "-1". Several flags drop their Is prefix on copy, for
            // example IsAutoRun becomes AutoRun and IsUseRemoteControl becomes UseRemoteControl,
            // and Remark goes to REMARK.
            TMOSTask task = new TMOSTask(t.Name)
            {
                TaskName = t.Name,
                MeasureMethod = (TsControlor.Model.MsMethod)t.MeasureMethod,
                TaskType = (TaskType)t.TaskType,
                VariationSetSection = t.VariationSetSection,
                CoordinateSetSection = t.CoordinateSetSection,
                AutoUpLoadToPlatform = t.AutoUpLoadToPlatform,
                BaseDir = t.BaseDirId.ToString(),
                DateTaskName = t.DateTaskName,
                DefaultTeam = t.DefaultTeam,
                TeamId = t.TeamId,
                ReportTeam = t.ReportTeam,
                AllowQuasiSteadySdDiff = t.AllowQuasiSteadySdDiff,
                IsUseCoordinateBase = t.IsUseCoordinateBase,
                StationId = t.StationId,
                REMARK = t.Remark,
                AutoRun = t.IsAutoRun,
                AutoDeleteUseLessCyc = t.IsAutoDeleteUseLessCyc,
                SettingName = t.SettingId.ToString(),
                DelCpCountNoEnoughtCyc = t.DelCpCountNoEnoughtCyc,
                CpCountLimit = t.CpCountLimit,
                SuppleDataCycSearchRange = t.SuppleDataCycSearchRange,
                IsAutoSuppleData = t.IsAutoSuppleData,
                IsOnlyCalEnoughStCyc = t.IsOnlyCalEnoughStCyc,
                IsAutoUpdateSp = t.IsAutoUpdateSp,
                IsAutoUpdateCp = t.IsAutoUpdateCp,
                IsAutoSetBaseCyc = t.IsAutoSetBaseCyc,
                IsPauseIfReflectlessOrTape = t.IsPauseIfReflectlessOrTape,
                UseRemoteControl = t.IsUseRemoteControl,
                IsDVdToAvgdVdLimitUseFixValue = t.IsDVdToAvgdVdLimitUseFixValue,
                IsUseUpLoadFilter = t.IsUseUpLoadFilter,
                FilterLeval = (AlarmLeval)t.FilterLeval,
                WorkingLayOut =t.WorkingLayOut,
                UniteMsStCount = t.UniteMsStCount,
                CancelUpdLoadCondition = (CancelUpdLoadCondition)t.CancelUpdLoadCondition,
                MaxOverRatePercent = t.MaxOverRatePercent,
                UniteCalTaskOneCycInterval = t.UniteCalTaskOneCycInterval,
                TaskPriority = t.TaskPriority,
                ReportDir = t.ReportDir,
                IsAutoSendExcelEmail = t.IsAutoSendExcelEmail,
                IsAutoReport = t.IsAutoReport,
                ChCount = t.ChCount,

                AcceptDisToSp = t.AcceptDisToSp,
                IsAcceptDisToSpFix= t.IsAcceptDisToSpFix,
                IsUseSpareCpWhileCpNoEnough = t.IsUseSpareCpWhileCpNoEnough,
                IsUseAppendConstrain = t.IsUseAppendConstrain,
                IsAdjObsdataAppCorrValue = t.IsAdjObsdataAppCorrValue,
                IsUseCentralCorrection= t.IsUseCentralCorrection,
                IsUseOrglDReplacement = t.IsUseOrglDReplacement,
                IsAlwaysUseOrglDReplacement = t.IsAlwaysUseOrglDReplacement,
                SelectQsPointMode = (SelectQsPointMode)t.SelectQsPointMode,
                DVdToAvgdVdLimit = t.DVdToAvgdVdLimit,

                UseCurvatureReftCorrection= t.IsUseCurvatureReftCorrection,
                IsUseExtraBsToCulAppSt = t.IsUseExtraBsToCulAppSt,
                IsUseFullCmbToCulAppSt = t.IsUseFullCmbToCulAppSt,
                QsAdjdNEThreshold = t.QsAdjdNEThreshold,
                CoordAppIterateStepLen = t.CoordAppIterateStepLen,
                UseZeroAngle = t.IsUseZeroAngle, 
                IsOnlyAdjustHor= t.IsOnlyAdjustHor,
                ReCalStudyPoint = t.IsReCalStudyPoint,
                UseIteration = t.IsUseIteration,
                MaxIterationTimes = t.MaxIterationTimes,
                DVPV = t.DVPV,
                CalAdjustAcc = t.IsCalAdjustAcc,
                IsUseInterationSolveMatrix = t.IsUseInterationSolveMatrix,
                IsUseUniqueHdObs = t.IsUseUniqueHdObs,
                NezCombAdj = t.IsNezCombAdj,
                SetWeightMethod = (QuariLor.TraverseNet.Adjust.SetWeightMethod)t.SetWeightMethod,
                InferTraverFirst = t.IsInferTraverFirst,
            };
            return task;
        }
        #region 高级参数


        /// <summary>
        /// Advanced adjustment settings start here. Several are also renamed on copy:
        /// IsUseCurvatureReftCorrection becomes UseCurvatureReftCorrection and IsUseZeroAngle
        /// becomes UseZeroAngle.
        /// </summary>
        public bool IsUseCurvatureReftCorrection { get; set; } = false;
        public bool IsUseExtraBsToCulAppSt { get; set; } = false;
        public bool IsUseFullCmbToCulAppSt { get; set; } = false;
        public double QsAdjdNEThreshold { get; set; } = 3;

        public double CoordAppIterateStepLen { get; set; } = 10;
        public bool IsUseZeroAngle { get; set; } = true;

        public bool IsOnlyAdjustHor { get; set; } = false;
        /// <summary>
        /// IsReCalStudyPoint, IsUseIteration, IsCalAdjustAcc, IsNezCombAdj and IsInferTraverFirst
        /// likewise lose their Is prefix in the rebuilt task.
        /// </summary>
        public bool IsReCalStudyPoint { get; set; } = true;
        public bool IsUseIteration { get; set; } = true;
        /// <summary>
        /// The defaults 15 and 0.0001 are copied unchanged into MaxIterationTimes and DVPV.
        /// </summary>
        public int MaxIterationTimes { get; set; } = 15;
        public double DVPV { get; set; } = 0.0001;
        public bool IsCalAdjustAcc { get; set; } = false;
        public bool IsUseInterationSolveMatrix { get; set; } = true;
        public bool IsUseUniqueHdObs { get; set; } = true;
        public bool IsNezCombAdj { get; set; } = true;
        public bool IsInferTraverFirst { get; set; } = false;

        public int AssessStblePointMethod { get; set; }
        public int PrioriAccuracyCulMethod { get; set; }
        /// <summary>
        /// Cast to QuariLor.TraverseNet.Adjust.SetWeightMethod on copy, so the default 0 maps to
        /// whichever member has the value 0.
        /// </summary>
        public int SetWeightMethod { get; set; } = 0;
        public int CalculationMethod { get; set; }

        public bool IsOnlyUseControlPointAsQsp { get; set; } = false;
        public double AcceptDisToSp { get; set; } = 1.5;
        public bool IsAcceptDisToSpFix { get; set; } = false;
        public bool IsUseSpareCpWhileCpNoEnough { get; set; } = false;

        public bool IsUseAppendConstrain { get; set; } = false;
        public bool IsAdjObsdataAppCorrValue { get; set; } = false;
        public bool IsUseCentralCorrection { get; set; } = false;
        public bool IsUseOrglDReplacement { get; set; } = false;
        public bool IsAlwaysUseOrglDReplacement { get; set; } = false;
        /// <summary>
        /// Cast to SelectQsPointMode on copy, so the default 0 maps to that enum's zero-valued
        /// member.
        /// </summary>
        public int SelectQsPointMode { get; set; } = 0;

        public double DVdToAvgdVdLimit { get; set; } = 2;
        /// <summary>
        /// Auto-property initializers run for each new instance, so each of these localized "Empty"
        /// defaults is looked up through FormatHelper.GetWord whenever a backup object is created.
        /// </summary>
        public string SpecialArgs { get; set; } = QuariLor.FormatHelper.GetWord("Empty");

        #endregion
        public long Id { get; set; }
        /// <summary>
        /// A task restored without a name gets the localized "Empty" word as both its constructor
        /// name and its TaskName.
        /// </summary>
        public string Name { get; set; } = QuariLor.FormatHelper.GetWord("Empty");
        /// <summary>
        /// MeasureMethod is cast to TsControlor.Model.MsMethod and TaskType to TaskType, so any
        /// integer code passes straight through.
        /// </summary>
        public int MeasureMethod { get; set; } = 0;
        public int TaskType { get; set; } = 0;
        public bool VariationSetSection { get; set; } = false;
        public bool CoordinateSetSection { get; set; } = false;
        public bool AutoUpLoadToPlatform { get; set; } = false;
        /// <summary>
        /// Stored as a number but copied into the string BaseDir; the default -1 gives "-1".
        /// </summary>
        public long BaseDirId { get; set; } = -1;
        public string DateTaskName { get; set; } = QuariLor.FormatHelper.GetWord("Empty");
        public string DefaultTeam { get; set; } = QuariLor.FormatHelper.GetWord("Empty");
        public long TeamId { get; set; } = -1;
        public string ReportTeam { get; set; } = QuariLor.FormatHelper.GetWord("Empty");
        public double AllowQuasiSteadySdDiff { get; set; } = 2;
        public bool IsUseCoordinateBase { get; set; } = false;
        public long StationId { get; set; } = -1;
        public string Remark { get; set; } = QuariLor.FormatHelper.GetWord("Empty");
        public bool IsAutoRun { get; set; } = false;
        public bool IsAutoDeleteUseLessCyc { get; set; } = false;
        /// <summary>
        /// Copied into the string SettingName, the same way as BaseDirId.
        /// </summary>
        public long SettingId { get; set; } = -1;
        public bool DelCpCountNoEnoughtCyc { get; set; } = false;
        public int CpCountLimit { get; set; } = 2;
        public int SuppleDataCycSearchRange { get; set; } = 10;
        public bool IsAutoSuppleData { get; set; } = false;
        public bool IsOnlyCalEnoughStCyc { get; set; } = true;
        public bool IsAutoUpdateSp { get; set; } = false;
        public bool IsAutoUpdateCp { get; set; } = false;
        public bool IsAutoSetBaseCyc { get; set; } = false;
        public bool IsPauseIfReflectlessOrTape { get; set; } = false;
        public bool IsUseRemoteControl { get; set; } = false;
        public bool IsDVdToAvgdVdLimitUseFixValue { get; set; } = false;
        public bool IsUseUpLoadFilter { get; set; } = false;
        /// <summary>
        /// Cast to AlarmLeval on copy.
        /// </summary>
        public int FilterLeval { get; set; } = 0;
        public string WorkingLayOut { get; set; } = QuariLor.FormatHelper.GetWord( "Empty");
        public int UniteMsStCount { get; set; } = 1;
        /// <summary>
        /// Cast to the CancelUpdLoadCondition enum on copy, with 0 as the default code.
        /// </summary>
        public int CancelUpdLoadCondition { get; set; } = 0;
        public double MaxOverRatePercent { get; set; } = 30;
        public int UniteCalTaskOneCycInterval { get; set; } = 120;
        public int TaskPriority { get; set; } = 0;
        public string ReportDir { get; set; } = QuariLor.FormatHelper.GetWord("Empty");
        public bool IsAutoSendExcelEmail { get; set; } = false;
        public bool IsAutoReport { get; set; } = false;
        public int ChCount { get; set; } = 1;
    }
}
