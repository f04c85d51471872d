/*
 * Converts ADO.NET DataRow objects into TMOS_DAL model instances and makes property-by-property
 * copies of those models, all as extension methods on one partial static class. Each To… method
 * builds a fresh model and then handles every column it expects in turn: it checks that the row's
 * table has that column, reads the cell, and parses the cell's text into the property's type.
 * Because of this, a row from a query that selects only some columns still maps. Each Clone<I>
 * copies a fixed set of properties from a model into a new instance of I, which can be the model
 * type itself or a class derived from it. The two kinds of method share no state and can be called
 * in any order.
 */
using System;
using System.Data;
namespace TMOS_BLL
{
    /// <summary>
    /// 工具包
    /// </summary>
    public static partial class CloneTool
    {
        /// <summary>
        /// 数据行转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static TMOS_DAL.MODEL.TMOSProject ToTMOSProject(this DataRow row)
        {
            // Any exception thrown while mapping is swallowed and returned as null, so callers
            // must check the result for null rather than catch. Examples are a
            // NullReferenceException when row itself is null on reaching row.Table, or the
            // exception raised when reading a row that has been deleted from its table.
            try
            {
                // Properties whose column is missing, or whose cell cannot be parsed, keep
                // whatever value this new instance starts with.
                var model = new TMOS_DAL.MODEL.TMOSProject();
// Columns are tested by name before reading because indexing a DataRow with a column name its
// table lacks throws. Skipping absent columns here lets partial SELECT results map without falling
// into the catch.
if(row.Table.Columns.Contains("ID")) 
{ 
 // Every cell is turned into text and parsed back rather than cast, so a long, int or string
 // column maps the same way. A database NULL arrives as DBNull, not null, so it passes the null
 // test. Its empty text then fails long.TryParse and leaves ID untouched. Text beyond the range of
 // long is rejected the same way.
 object idObj = row["ID"]; if (idObj != null && long.TryParse(idObj.ToString(), out long idValue)) { model.ID = idValue; }
}
if(row.Table.Columns.Contains("ProjectName")) 
{ 
 // String properties take the cell's text as is. A database NULL becomes an empty string here, not
 // null, because DBNull's ToString returns an empty string.
 object projectNameObj = row["ProjectName"]; if (projectNameObj != null) { model.ProjectName =  row["ProjectName"].ToString();}
}
if(row.Table.Columns.Contains("DBName")) 
{ 
 object dBNameObj = row["DBName"]; if (dBNameObj != null) { model.DBName =  row["DBName"].ToString();}
}
if(row.Table.Columns.Contains("Owner")) 
{ 
 object ownerObj = row["Owner"]; if (ownerObj != null) { model.Owner =  row["Owner"].ToString();}
}
if(row.Table.Columns.Contains("BuildData")) 
{ 
 // DateTime.TryParse reads the text with the current culture, the same culture a DateTime cell's
 // ToString wrote it in, so the round trip holds while both run under one culture. The general
 // format carries whole seconds only, so any fraction of a second is dropped. Text the culture
 // cannot parse leaves BuildData unchanged.
 object buildDataObj = row["BuildData"]; if (buildDataObj != null && DateTime.TryParse(buildDataObj.ToString(), out DateTime buildDataValue)) { model.BuildData = buildDataValue; }
}
if(row.Table.Columns.Contains("ReMark")) 
{ 
 object reMarkObj = row["ReMark"]; if (reMarkObj != null) { model.ReMark =  row["ReMark"].ToString();}
}
if(row.Table.Columns.Contains("NotAllowAutoStartUp")) 
{ 
 // Flags accept two encodings. bool.TryParse takes True or False in any letter case, which is how
 // a boolean cell prints; any other text is true only when it is exactly 1. So 1 gives true, while
 // 0, 2, yes or a NULL cell (empty text) give false. Unlike the other branches, the flag is always
 // assigned once the column exists, so a NULL cell sets false rather than leaving the property
 // alone.
 object notAllowAutoStartUpObj = row["NotAllowAutoStartUp"]; if (notAllowAutoStartUpObj != null) {if (!bool.TryParse(notAllowAutoStartUpObj.ToString(), out bool notAllowAutoStartUpValue)) {notAllowAutoStartUpValue = notAllowAutoStartUpObj.ToString() == "1";} model.NotAllowAutoStartUp = notAllowAutoStartUpValue;}
}
if(row.Table.Columns.Contains("NCoordinatePre")) 
{ 
 // Text with a decimal part such as 3.0, or a number outside the int range, fails int.TryParse and
 // leaves the property as constructed.
 object nCoordinatePreObj = row["NCoordinatePre"]; if (nCoordinatePreObj != null && int.TryParse(nCoordinatePreObj.ToString(), out int nCoordinatePreValue)) { model.NCoordinatePre = nCoordinatePreValue; }
}
if(row.Table.Columns.Contains("NVariationPre")) 
{ 
 object nVariationPreObj = row["NVariationPre"]; if (nVariationPreObj != null && int.TryParse(nVariationPreObj.ToString(), out int nVariationPreValue)) { model.NVariationPre = nVariationPreValue; }
}
if(row.Table.Columns.Contains("ImageMapX1")) 
{ 
 // double.TryParse applies the current culture's number format, so the text must follow it. A
 // double cell written out by ToString under the same culture reads back consistently. A NULL or
 // unparsable cell leaves the coordinate at its constructed value, independently of the other
 // three ImageMap values.
 object imageMapX1Obj = row["ImageMapX1"]; if (imageMapX1Obj != null && double.TryParse(imageMapX1Obj.ToString(), out double imageMapX1Value)) { model.ImageMapX1 = imageMapX1Value; }
}
if(row.Table.Columns.Contains("ImageMapY1")) 
{ 
 object imageMapY1Obj = row["ImageMapY1"]; if (imageMapY1Obj != null && double.TryParse(imageMapY1Obj.ToString(), out double imageMapY1Value)) { model.ImageMapY1 = imageMapY1Value; }
}
if(row.Table.Columns.Contains("ImageMapX2")) 
{ 
 object imageMapX2Obj = row["ImageMapX2"]; if (imageMapX2Obj != null && double.TryParse(imageMapX2Obj.ToString(), out double imageMapX2Value)) { model.ImageMapX2 = imageMapX2Value; }
}
if(row.Table.Columns.Contains("ImageMapY2")) 
{ 
 object imageMapY2Obj = row["ImageMapY2"]; if (imageMapY2Obj != null && double.TryParse(imageMapY2Obj.ToString(), out double imageMapY2Value)) { model.ImageMapY2 = imageMapY2Value; }
}
if(row.Table.Columns.Contains("RotateAngle")) 
{ 
 object rotateAngleObj = row["RotateAngle"]; if (rotateAngleObj != null && double.TryParse(rotateAngleObj.ToString(), out double rotateAngleValue)) { model.RotateAngle = rotateAngleValue; }
}
if(row.Table.Columns.Contains("PointCount")) 
{ 
 // PointCount and TaskCount are read from the row like any other integer column; nothing in this
 // method counts points or tasks.
 object pointCountObj = row["PointCount"]; if (pointCountObj != null && int.TryParse(pointCountObj.ToString(), out int pointCountValue)) { model.PointCount = pointCountValue; }
}
if(row.Table.Columns.Contains("TaskCount")) 
{ 
 object taskCountObj = row["TaskCount"]; if (taskCountObj != null && int.TryParse(taskCountObj.ToString(), out int taskCountValue)) { model.TaskCount = taskCountValue; }
}
				// A model is returned even when none of the expected columns was present; every
				// property then holds its constructed value.
				return model;
            }
            catch
            {
                // The null result is the only sign of failure, because the exception itself is
                // discarded.
                return null;
            }
        }
        public static I Clone<I>(this TMOS_DAL.MODEL.ErrorPoint model) where I: TMOS_DAL.MODEL.ErrorPoint,new()
        {
            // The parameterless constructor required by new() runs first, then the initializer
            // assigns each listed property in order. The copy is shallow, so any reference-typed
            // value is shared with the source rather than duplicated.
            var newmodel=new I()
            {
                ID=model.ID,
                POINT_NAME=model.POINT_NAME,
                StationName =model.StationName,
                CYC =model.CYC ,
                CH =model.CH ,
                Time =model.Time,
                ErrorReson = model.ErrorReson,
                IsBc =model.IsBc ,
                TaskId =model.TaskId ,
                PointId =model.PointId ,
                StationId =model.StationId,
                ErrorDetail= model.ErrorDetail,
            };
            return newmodel;
        }

        /// <summary>
        /// 数据行转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static TMOS_DAL.MODEL.ErrorPoint ToErrorPoint(this DataRow row)
        {
            // Same column-check and text-parse pattern as ToTMOSProject, including the null result
            // on any exception.
            try
            {
                var model = new TMOS_DAL.MODEL.ErrorPoint();
if(row.Table.Columns.Contains("ID")) 
{ 
 object idObj = row["ID"]; if (idObj != null && long.TryParse(idObj.ToString(), out long idValue)) { model.ID = idValue; }
}
if(row.Table.Columns.Contains("POINT_NAME")) 
{ 
 object pOINT_NAMEObj = row["POINT_NAME"]; if (pOINT_NAMEObj != null) { model.POINT_NAME =  row["POINT_NAME"].ToString();}
}
if(row.Table.Columns.Contains("StationName")) 
{ 
 object stationNameObj = row["StationName"]; if (stationNameObj != null) { model.StationName =  row["StationName"].ToString();}
}
if(row.Table.Columns.Contains("CYC")) 
{ 
 object cYCObj = row["CYC"]; if (cYCObj != null && int.TryParse(cYCObj.ToString(), out int cYCValue)) { model.CYC = cYCValue; }
}
if(row.Table.Columns.Contains("CH")) 
{ 
 object cHObj = row["CH"]; if (cHObj != null && int.TryParse(cHObj.ToString(), out int cHValue)) { model.CH = cHValue; }
}
if(row.Table.Columns.Contains("Time")) 
{ 
 object timeObj = row["Time"]; if (timeObj != null && DateTime.TryParse(timeObj.ToString(), out DateTime timeValue)) { model.Time = timeValue; }
}
if(row.Table.Columns.Contains("ErrorReson")) 
{ 
 // The reason is stored as its integer value and cast to TsControlor.Model.ErrorReason. The cast
 // does not check that the number names a defined member, so an unlisted number such as 99 is kept
 // as an undefined enum value. A member name stored as text instead of a number fails int.TryParse
 // and leaves ErrorReson as constructed.
 object errorResonObj = row["ErrorReson"]; if (errorResonObj != null && int.TryParse(errorResonObj.ToString(), out int errorResonValue)) { model.ErrorReson = (TsControlor.Model.ErrorReason)errorResonValue; }
}
if(row.Table.Columns.Contains("IsBc")) 
{ 
 // IsBc follows the same two-encoding flag rule: True or False text, or exactly 1. Anything else,
 // including a NULL cell, gives false.
 object isBcObj = row["IsBc"]; if (isBcObj != null) {if (!bool.TryParse(isBcObj.ToString(), out bool isBcValue)) {isBcValue = isBcObj.ToString() == "1";} model.IsBc = isBcValue;}
}
if(row.Table.Columns.Contains("TaskId")) 
{ 
 // TaskId, PointId and StationId parse as long independently, so one NULL id does not prevent the
 // others from being set.
 object taskIdObj = row["TaskId"]; if (taskIdObj != null && long.TryParse(taskIdObj.ToString(), out long taskIdValue)) { model.TaskId = taskIdValue; }
}
if(row.Table.Columns.Contains("PointId")) 
{ 
 object pointIdObj = row["PointId"]; if (pointIdObj != null && long.TryParse(pointIdObj.ToString(), out long pointIdValue)) { model.PointId = pointIdValue; }
}
if(row.Table.Columns.Contains("StationId")) 
{ 
 object stationIdObj = row["StationId"]; if (stationIdObj != null && long.TryParse(stationIdObj.ToString(), out long stationIdValue)) { model.StationId = stationIdValue; }
}
if(row.Table.Columns.Contains("ErrorDetail")) 
{ 
 // ErrorDetail is cast from its integer to TsControlor.CMD.ExecuteResult with the same unchecked
 // cast as ErrorReson.
 object errorDetailObj = row["ErrorDetail"]; if (errorDetailObj != null && int.TryParse(errorDetailObj.ToString(), out int errorDetailValue)) { model.ErrorDetail = (TsControlor.CMD.ExecuteResult)errorDetailValue; }
}
				// Returned with whichever properties the row could supply.
				return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies fifteen PointAlarmValue properties into a new I, among them the three alarm names
        /// and the This_ and Ac_ values for N, E and Z. Like the other Clone overloads, the copy is
        /// shallow, keeps the source ID and throws on a null model.
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.PointAlarmValue model) where I: TMOS_DAL.MODEL.PointAlarmValue,new()
        {
            var newmodel=new I()
            {
                ID=model.ID,
                POINT_NAME=model.POINT_NAME,
                FirstAlarmName =model.FirstAlarmName,
                SecondAlarmName =model.SecondAlarmName ,
                ThirdAlarmName =model.ThirdAlarmName ,
                TaskId =model.TaskId ,
                PointId =model.PointId ,
                IsChoosed =model.IsChoosed ,
                AlarmLeval =model.AlarmLeval ,
                This_rN =model.This_rN ,
                This_rE =model.This_rE ,
                This_rZ =model.This_rZ ,
                Ac_rN =model.Ac_rN ,
                Ac_rE =model.Ac_rE ,
                Ac_rZ =model.Ac_rZ ,
            };
            return newmodel;
        }

        /// <summary>
        /// 数据行转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static TMOS_DAL.MODEL.PointAlarmValue ToPointAlarmValue(this DataRow row)
        {
            try
            {
                // Same mapping pattern as ToErrorPoint, with the same null result on any
                // exception.
                var model = new TMOS_DAL.MODEL.PointAlarmValue();
if(row.Table.Columns.Contains("ID")) 
{ 
 object idObj = row["ID"]; if (idObj != null && long.TryParse(idObj.ToString(), out long idValue)) { model.ID = idValue; }
}
if(row.Table.Columns.Contains("POINT_NAME")) 
{ 
 object pOINT_NAMEObj = row["POINT_NAME"]; if (pOINT_NAMEObj != null) { model.POINT_NAME =  row["POINT_NAME"].ToString();}
}
if(row.Table.Columns.Contains("FirstAlarmName")) 
{ 
 // The three alarm-name columns are read independently, so a row may fill the first and leave a
 // NULL in the others, which then become empty strings.
 object firstAlarmNameObj = row["FirstAlarmName"]; if (firstAlarmNameObj != null) { model.FirstAlarmName =  row["FirstAlarmName"].ToString();}
}
if(row.Table.Columns.Contains("SecondAlarmName")) 
{ 
 object secondAlarmNameObj = row["SecondAlarmName"]; if (secondAlarmNameObj != null) { model.SecondAlarmName =  row["SecondAlarmName"].ToString();}
}
if(row.Table.Columns.Contains("ThirdAlarmName")) 
{ 
 object thirdAlarmNameObj = row["ThirdAlarmName"]; if (thirdAlarmNameObj != null) { model.ThirdAlarmName =  row["ThirdAlarmName"].ToString();}
}
if(row.Table.Columns.Contains("TaskId")) 
{ 
 object taskIdObj = row["TaskId"]; if (taskIdObj != null && long.TryParse(taskIdObj.ToString(), out long taskIdValue)) { model.TaskId = taskIdValue; }
}
if(row.Table.Columns.Contains("PointId")) 
{ 
 object pointIdObj = row["PointId"]; if (pointIdObj != null && long.TryParse(pointIdObj.ToString(), out long pointIdValue)) { model.PointId = pointIdValue; }
}
if(row.Table.Columns.Contains("IsChoosed")) 
{ 
 // IsChoosed uses the True/False-or-1 rule, and a NULL cell sets it to false.
 object isChoosedObj = row["IsChoosed"]; if (isChoosedObj != null) {if (!bool.TryParse(isChoosedObj.ToString(), out bool isChoosedValue)) {isChoosedValue = isChoosedObj.ToString() == "1";} model.IsChoosed = isChoosedValue;}
}
if(row.Table.Columns.Contains("AlarmLeval")) 
{ 
 // AlarmLeval is cast from its stored integer to TMOS_DAL.MODEL.AlarmLeval without a range check,
 // so a number outside the enum's members is kept as is.
 object alarmLevalObj = row["AlarmLeval"]; if (alarmLevalObj != null && int.TryParse(alarmLevalObj.ToString(), out int alarmLevalValue)) { model.AlarmLeval = (TMOS_DAL.MODEL.AlarmLeval)alarmLevalValue; }
}
if(row.Table.Columns.Contains("This_rN")) 
{ 
 // Each This_ and Ac_ column parses as a double under the current culture. A NULL or unparsable
 // cell leaves only that component at its constructed value and does not stop the rest from
 // mapping.
 object this_rNObj = row["This_rN"]; if (this_rNObj != null && double.TryParse(this_rNObj.ToString(), out double this_rNValue)) { model.This_rN = this_rNValue; }
}
if(row.Table.Columns.Contains("This_rE")) 
{ 
 object this_rEObj = row["This_rE"]; if (this_rEObj != null && double.TryParse(this_rEObj.ToString(), out double this_rEValue)) { model.This_rE = this_rEValue; }
}
if(row.Table.Columns.Contains("This_rZ")) 
{ 
 object this_rZObj = row["This_rZ"]; if (this_rZObj != null && double.TryParse(this_rZObj.ToString(), out double this_rZValue)) { model.This_rZ = this_rZValue; }
}
if(row.Table.Columns.Contains("Ac_rN")) 
{ 
 object ac_rNObj = row["Ac_rN"]; if (ac_rNObj != null && double.TryParse(ac_rNObj.ToString(), out double ac_rNValue)) { model.Ac_rN = ac_rNValue; }
}
if(row.Table.Columns.Contains("Ac_rE")) 
{ 
 object ac_rEObj = row["Ac_rE"]; if (ac_rEObj != null && double.TryParse(ac_rEObj.ToString(), out double ac_rEValue)) { model.Ac_rE = ac_rEValue; }
}
if(row.Table.Columns.Contains("Ac_rZ")) 
{ 
 object ac_rZObj = row["Ac_rZ"]; if (ac_rZObj != null && double.TryParse(ac_rZObj.ToString(), out double ac_rZValue)) { model.Ac_rZ = ac_rZValue; }
}
				return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies the six SpCentralCorrection properties (ID, the three d values, PointId and
        /// POINT_NAME) into a new I. The copy is shallow and throws on a null model.
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.SpCentralCorrection model) where I: TMOS_DAL.MODEL.SpCentralCorrection,new()
        {
            var newmodel=new I()
            {
                ID=model.ID,
                dN=model.dN,
                dE =model.dE ,
                dZ =model.dZ ,
                PointId =model.PointId ,
                POINT_NAME=model.POINT_NAME,
            };
            return newmodel;
        }

        /// <summary>
        /// 数据行转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static TMOS_DAL.MODEL.SpCentralCorrection ToSpCentralCorrection(this DataRow row)
        {
            try
            {
                // Same column-check and parse pattern as the other To… methods.
                var model = new TMOS_DAL.MODEL.SpCentralCorrection();
if(row.Table.Columns.Contains("ID")) 
{ 
 object idObj = row["ID"]; if (idObj != null && long.TryParse(idObj.ToString(), out long idValue)) { model.ID = idValue; }
}
if(row.Table.Columns.Contains("dN")) 
{ 
 // dN, dE and dZ parse independently. For example, a row with dN NULL and dE set to a number
 // yields dN at its constructed value and dE from the row.
 object dNObj = row["dN"]; if (dNObj != null && double.TryParse(dNObj.ToString(), out double dNValue)) { model.dN = dNValue; }
}
if(row.Table.Columns.Contains("dE")) 
{ 
 object dEObj = row["dE"]; if (dEObj != null && double.TryParse(dEObj.ToString(), out double dEValue)) { model.dE = dEValue; }
}
if(row.Table.Columns.Contains("dZ")) 
{ 
 object dZObj = row["dZ"]; if (dZObj != null && double.TryParse(dZObj.ToString(), out double dZValue)) { model.dZ = dZValue; }
}
if(row.Table.Columns.Contains("PointId")) 
{ 
 object pointIdObj = row["PointId"]; if (pointIdObj != null && long.TryParse(pointIdObj.ToString(), out long pointIdValue)) { model.PointId = pointIdValue; }
}
if(row.Table.Columns.Contains("POINT_NAME")) 
{ 
 // POINT_NAME is read last here, but order does not matter: each column touches only its own
 // property.
 object pOINT_NAMEObj = row["POINT_NAME"]; if (pOINT_NAMEObj != null) { model.POINT_NAME =  row["POINT_NAME"].ToString();}
}
				return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies sixteen StudyPointUpDateRecord properties into a new I, covering both the New and
        /// Old coordinate sets with their target heights, the cycle number, the timestamp and the
        /// remark. The copy is shallow and throws on a null model.
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.StudyPointUpDateRecord model) where I: TMOS_DAL.MODEL.StudyPointUpDateRecord,new()
        {
            var newmodel=new I()
            {
                ID=model.ID,
                PointId=model.PointId,
                IsAutoUpdate=model.IsAutoUpdate,
                TaskId =model.TaskId ,
                POINT_NAME=model.POINT_NAME,
                NewN =model.NewN ,
                NewE =model.NewE ,
                NewZ =model.NewZ ,
                NewTargetHight =model.NewTargetHight ,
                OldN =model.OldN ,
                OldE =model.OldE ,
                OldZ =model.OldZ ,
                OldTargetHight =model.OldTargetHight ,
                UpdateAtCyc =model.UpdateAtCyc ,
                DateTime=model.DateTime,
                Remark=model.Remark,
            };
            return newmodel;
        }

        /// <summary>
        /// 数据行转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static TMOS_DAL.MODEL.StudyPointUpDateRecord ToStudyPointUpDateRecord(this DataRow row)
        {
            try
            {
                // Same mapping pattern; any exception yields null.
                var model = new TMOS_DAL.MODEL.StudyPointUpDateRecord();
if(row.Table.Columns.Contains("ID")) 
{ 
 object idObj = row["ID"]; if (idObj != null && long.TryParse(idObj.ToString(), out long idValue)) { model.ID = idValue; }
}
if(row.Table.Columns.Contains("PointId")) 
{ 
 object pointIdObj = row["PointId"]; if (pointIdObj != null && long.TryParse(pointIdObj.ToString(), out long pointIdValue)) { model.PointId = pointIdValue; }
}
if(row.Table.Columns.Contains("IsAutoUpdate")) 
{ 
 // IsAutoUpdate follows the True/False-or-1 rule, and a NULL cell sets it to false.
 object isAutoUpdateObj = row["IsAutoUpdate"]; if (isAutoUpdateObj != null) {if (!bool.TryParse(isAutoUpdateObj.ToString(), out bool isAutoUpdateValue)) {isAutoUpdateValue = isAutoUpdateObj.ToString() == "1";} model.IsAutoUpdate = isAutoUpdateValue;}
}
if(row.Table.Columns.Contains("TaskId")) 
{ 
 object taskIdObj = row["TaskId"]; if (taskIdObj != null && long.TryParse(taskIdObj.ToString(), out long taskIdValue)) { model.TaskId = taskIdValue; }
}
if(row.Table.Columns.Contains("POINT_NAME")) 
{ 
 object pOINT_NAMEObj = row["POINT_NAME"]; if (pOINT_NAMEObj != null) { model.POINT_NAME =  row["POINT_NAME"].ToString();}
}
// The New and Old values each parse on their own. A record can therefore come back with New values
// filled and Old values at their constructed values when those cells are NULL.
if(row.Table.Columns.Contains("NewN")) 
{ 
 object newNObj = row["NewN"]; if (newNObj != null && double.TryParse(newNObj.ToString(), out double newNValue)) { model.NewN = newNValue; }
}
if(row.Table.Columns.Contains("NewE")) 
{ 
 object newEObj = row["NewE"]; if (newEObj != null && double.TryParse(newEObj.ToString(), out double newEValue)) { model.NewE = newEValue; }
}
if(row.Table.Columns.Contains("NewZ")) 
{ 
 object newZObj = row["NewZ"]; if (newZObj != null && double.TryParse(newZObj.ToString(), out double newZValue)) { model.NewZ = newZValue; }
}
if(row.Table.Columns.Contains("NewTargetHight")) 
{ 
 object newTargetHightObj = row["NewTargetHight"]; if (newTargetHightObj != null && double.TryParse(newTargetHightObj.ToString(), out double newTargetHightValue)) { model.NewTargetHight = newTargetHightValue; }
}
if(row.Table.Columns.Contains("OldN")) 
{ 
 object oldNObj = row["OldN"]; if (oldNObj != null && double.TryParse(oldNObj.ToString(), out double oldNValue)) { model.OldN = oldNValue; }
}
if(row.Table.Columns.Contains("OldE")) 
{ 
 object oldEObj = row["OldE"]; if (oldEObj != null && double.TryParse(oldEObj.ToString(), out double oldEValue)) { model.OldE = oldEValue; }
}
if(row.Table.Columns.Contains("OldZ")) 
{ 
 object oldZObj = row["OldZ"]; if (oldZObj != null && double.TryParse(oldZObj.ToString(), out double oldZValue)) { model.OldZ = oldZValue; }
}
if(row.Table.Columns.Contains("OldTargetHight")) 
{ 
 object oldTargetHightObj = row["OldTargetHight"]; if (oldTargetHightObj != null && double.TryParse(oldTargetHightObj.ToString(), out double oldTargetHightValue)) { model.OldTargetHight = oldTargetHightValue; }
}
if(row.Table.Columns.Contains("UpdateAtCyc")) 
{ 
 // UpdateAtCyc must be whole-number text; 5.0 or an empty cell leaves it as constructed.
 object updateAtCycObj = row["UpdateAtCyc"]; if (updateAtCycObj != null && int.TryParse(updateAtCycObj.ToString(), out int updateAtCycValue)) { model.UpdateAtCyc = updateAtCycValue; }
}
if(row.Table.Columns.Contains("DateTime")) 
{ 
 // Same culture-based date parse as BuildData, so fractions of a second are lost when the cell's
 // text has none.
 object dateTimeObj = row["DateTime"]; if (dateTimeObj != null && DateTime.TryParse(dateTimeObj.ToString(), out DateTime dateTimeValue)) { model.DateTime = dateTimeValue; }
}
if(row.Table.Columns.Contains("Remark")) 
{ 
 // Remark is taken as raw text, and a NULL cell becomes an empty string.
 object remarkObj = row["Remark"]; if (remarkObj != null) { model.Remark =  row["Remark"].ToString();}
}
				return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies eight TaskControlPlatformInfo properties, ID and TaskId included, into a new I.
        /// The copy is shallow and throws on a null model.
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.TaskControlPlatformInfo model) where I: TMOS_DAL.MODEL.TaskControlPlatformInfo,new()
        {
            var newmodel=new I()
            {
                ID=model.ID,
                PlatformName=model.PlatformName,
                Url=model.Url,
                TaskId =model.TaskId ,
                Ip=model.Ip,
                Port =model.Port ,
                AccessInterval =model.AccessInterval ,
                UserData=model.UserData,
            };
            return newmodel;
        }

        /// <summary>
        /// 数据行转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static TMOS_DAL.MODEL.TaskControlPlatformInfo ToTaskControlPlatformInfo(this DataRow row)
        {
            try
            {
                // Same column-check and parse pattern as the other To… methods.
                var model = new TMOS_DAL.MODEL.TaskControlPlatformInfo();
if(row.Table.Columns.Contains("ID")) 
{ 
 object idObj = row["ID"]; if (idObj != null && long.TryParse(idObj.ToString(), out long idValue)) { model.ID = idValue; }
}
if(row.Table.Columns.Contains("PlatformName")) 
{ 
 object platformNameObj = row["PlatformName"]; if (platformNameObj != null) { model.PlatformName =  row["PlatformName"].ToString();}
}
if(row.Table.Columns.Contains("Url")) 
{ 
 // Url is taken as raw text with no format check, and a NULL cell gives an empty string.
 object urlObj = row["Url"]; if (urlObj != null) { model.Url =  row["Url"].ToString();}
}
if(row.Table.Columns.Contains("TaskId")) 
{ 
 object taskIdObj = row["TaskId"]; if (taskIdObj != null && long.TryParse(taskIdObj.ToString(), out long taskIdValue)) { model.TaskId = taskIdValue; }
}
if(row.Table.Columns.Contains("Ip")) 
{ 
 // Ip is likewise stored as raw text; it is not checked as an address here.
 object ipObj = row["Ip"]; if (ipObj != null) { model.Ip =  row["Ip"].ToString();}
}
if(row.Table.Columns.Contains("Port")) 
{ 
 // Port only has to fit in an int. For example, 70000 parses and is stored even though it lies
 // above 65535, while 8080.0 or an empty cell leaves Port as constructed.
 object portObj = row["Port"]; if (portObj != null && int.TryParse(portObj.ToString(), out int portValue)) { model.Port = portValue; }
}
if(row.Table.Columns.Contains("AccessInterval")) 
{ 
 // AccessInterval is a plain integer; no unit or range is applied here.
 object accessIntervalObj = row["AccessInterval"]; if (accessIntervalObj != null && int.TryParse(accessIntervalObj.ToString(), out int accessIntervalValue)) { model.AccessInterval = accessIntervalValue; }
}
if(row.Table.Columns.Contains("UserData")) 
{ 
 // UserData is kept verbatim as text.
 object userDataObj = row["UserData"]; if (userDataObj != null) { model.UserData =  row["UserData"].ToString();}
}
				return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies eight TaskEmailSetting properties into a new I: the two email strings, both
        /// flags, the alarm level and the percentage. The copy is shallow and throws on a null
        /// model.
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.TaskEmailSetting model) where I: TMOS_DAL.MODEL.TaskEmailSetting,new()
        {
            var newmodel=new I()
            {
                ID=model.ID,
                TaskId =model.TaskId ,
                UltimateCustomerEmails=model.UltimateCustomerEmails,
                WarningPersonEmails=model.WarningPersonEmails,
                IsAlWaysSendToWarningPerson =model.IsAlWaysSendToWarningPerson ,
                IsCheckCycData =model.IsCheckCycData ,
                CheckAlarmLeval =model.CheckAlarmLeval ,
                MaxOverFlowPercentage =model.MaxOverFlowPercentage ,
            };
            return newmodel;
        }

        /// <summary>
        /// 数据行转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static TMOS_DAL.MODEL.TaskEmailSetting ToTaskEmailSetting(this DataRow row)
        {
            try
            {
                // Same mapping pattern; any exception yields null.
                var model = new TMOS_DAL.MODEL.TaskEmailSetting();
if(row.Table.Columns.Contains("ID")) 
{ 
 object idObj = row["ID"]; if (idObj != null && long.TryParse(idObj.ToString(), out long idValue)) { model.ID = idValue; }
}
if(row.Table.Columns.Contains("TaskId")) 
{ 
 object taskIdObj = row["TaskId"]; if (taskIdObj != null && long.TryParse(taskIdObj.ToString(), out long taskIdValue)) { model.TaskId = taskIdValue; }
}
if(row.Table.Columns.Contains("UltimateCustomerEmails")) 
{ 
 // Each email column is kept as one string exactly as stored. No splitting into separate addresses
 // is done here.
 object ultimateCustomerEmailsObj = row["UltimateCustomerEmails"]; if (ultimateCustomerEmailsObj != null) { model.UltimateCustomerEmails =  row["UltimateCustomerEmails"].ToString();}
}
if(row.Table.Columns.Contains("WarningPersonEmails")) 
{ 
 object warningPersonEmailsObj = row["WarningPersonEmails"]; if (warningPersonEmailsObj != null) { model.WarningPersonEmails =  row["WarningPersonEmails"].ToString();}
}
if(row.Table.Columns.Contains("IsAlWaysSendToWarningPerson")) 
{ 
 // Both flags here follow the True/False-or-1 rule, so a NULL cell turns them off rather than
 // leaving them unchanged.
 object isAlWaysSendToWarningPersonObj = row["IsAlWaysSendToWarningPerson"]; if (isAlWaysSendToWarningPersonObj != null) {if (!bool.TryParse(isAlWaysSendToWarningPersonObj.ToString(), out bool isAlWaysSendToWarningPersonValue)) {isAlWaysSendToWarningPersonValue = isAlWaysSendToWarningPersonObj.ToString() == "1";} model.IsAlWaysSendToWarningPerson = isAlWaysSendToWarningPersonValue;}
}
if(row.Table.Columns.Contains("IsCheckCycData")) 
{ 
 object isCheckCycDataObj = row["IsCheckCycData"]; if (isCheckCycDataObj != null) {if (!bool.TryParse(isCheckCycDataObj.ToString(), out bool isCheckCycDataValue)) {isCheckCycDataValue = isCheckCycDataObj.ToString() == "1";} model.IsCheckCycData = isCheckCycDataValue;}
}
if(row.Table.Columns.Contains("CheckAlarmLeval")) 
{ 
 // CheckAlarmLeval uses the same unchecked integer-to-AlarmLeval cast as ToPointAlarmValue.
 object checkAlarmLevalObj = row["CheckAlarmLeval"]; if (checkAlarmLevalObj != null && int.TryParse(checkAlarmLevalObj.ToString(), out int checkAlarmLevalValue)) { model.CheckAlarmLeval = (TMOS_DAL.MODEL.AlarmLeval)checkAlarmLevalValue; }
}
if(row.Table.Columns.Contains("MaxOverFlowPercentage")) 
{ 
 // MaxOverFlowPercentage is parsed as a plain double and not rescaled, so 50 stays 50 and 0.5
 // stays 0.5.
 object maxOverFlowPercentageObj = row["MaxOverFlowPercentage"]; if (maxOverFlowPercentageObj != null && double.TryParse(maxOverFlowPercentageObj.ToString(), out double maxOverFlowPercentageValue)) { model.MaxOverFlowPercentage = maxOverFlowPercentageValue; }
}
				return model;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Copies the five TaskRunObserverSetting properties into a new I. The copy is shallow,
        /// keeps the source ID and throws on a null model.
        /// </summary>
        public static I Clone<I>(this TMOS_DAL.MODEL.TaskRunObserverSetting model) where I: TMOS_DAL.MODEL.TaskRunObserverSetting,new()
        {
            var newmodel=new I()
            {
                ID=model.ID,
                TaskId =model.TaskId ,
                ObserverName=model.ObserverName,
                ObserverAlias=model.ObserverAlias,
                UserData=model.UserData,
            };
            return newmodel;
        }

        /// <summary>
        /// 数据行转实体
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static TMOS_DAL.MODEL.TaskRunObserverSetting ToTaskRunObserverSetting(this DataRow row)
        {
            try
            {
                // Same column-check and parse pattern; any exception yields null.
                var model = new TMOS_DAL.MODEL.TaskRunObserverSetting();
if(row.Table.Columns.Contains("ID")) 
{ 
 object idObj = row["ID"]; if (idObj != null && long.TryParse(idObj.ToString(), out long idValue)) { model.ID = idValue; }
}
if(row.Table.Columns.Contains("TaskId")) 
{ 
 object taskIdObj = row["TaskId"]; if (taskIdObj != null && long.TryParse(taskIdObj.ToString(), out long taskIdValue)) { model.TaskId = taskIdValue; }
}
if(row.Table.Columns.Contains("ObserverName")) 
{ 
 // ObserverName and ObserverAlias are read separately, and a NULL in either becomes an empty
 // string.
 object observerNameObj = row["ObserverName"]; if (observerNameObj != null) { model.ObserverName =  row["ObserverName"].ToString();}
}
if(row.Table.Columns.Contains("ObserverAlias")) 
{ 
 object observerAliasObj = row["ObserverAlias"]; if (observerAliasObj != null) { model.ObserverAlias =  row["ObserverAlias"].ToString();}
}
if(row.Table.Columns.Contains("UserData")) 
{ 
 // UserData is stored as raw text with no parsing.
 object userDataObj = row["UserData"]; if (userDataObj != null) { model.UserData =  row["UserData"].ToString();}
}
				// Returned with every present and parsable column applied.
				return model;
            }
            catch
            {
                // Null is returned for any exception, so callers cannot tell a null row from a
                // failed parse.
                return null;
            }
        }
    }
}
