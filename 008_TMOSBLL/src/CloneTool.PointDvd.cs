/*
 * Builds survey model objects from ADO.NET DataRow values, and copies model objects into new
 * instances of a chosen subtype. Each To* method starts from a fresh entity and handles only the
 * columns its table actually has, converting each cell's text into the property's type. Numeric
 * properties keep their constructor value when that conversion fails. Any exception while reading
 * makes the method return null instead of a partly filled entity. The generic Clone methods copy a
 * fixed list of properties into a new I; they share no state and need no call order.
 */
using System;
using System.Data;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public static partial class CloneTool
{ 
		/// <summary>
		/// Maps a row onto a PointDvd column by column and skips columns absent from the table, so
		/// a query that selects only some fields still yields an entity. The fields it does not
		/// select keep their defaults. Returns null if anything in the try block throws, for
		/// example when row is null or the row has been deleted.
		/// </summary>
		public static PointDvd ToPointDvd(this DataRow row)
{
// The try wraps the whole mapping, so a failure on any one column discards the entity rather than
// returning it half filled.
try
{
PointDvd entity = new PointDvd();
// The column is checked first because the DataRow indexer throws ArgumentException for an unknown
// column name, and that would turn the whole result into null.
if (row.Table.Columns.Contains("ID")){
// A database NULL arrives here as DBNull.Value, not null, so the null check below lets it through.
// DBNull's text is the empty string, TryParse then fails and ID keeps its default.
object obj_ID = row["ID"];

long var_ID;
// Numbers go through their text form. A cell holding 42 gives "42" and parses, but a decimal cell
// holding 42.0 gives "42.0", which long.TryParse rejects, so ID stays at its default.
if (obj_ID != null && long.TryParse(obj_ID.ToString(), out var_ID)){
entity.ID = var_ID;
}
}

if (row.Table.Columns.Contains("CYC")){
object obj_CYC = row["CYC"];

int var_CYC;
// int.TryParse also fails on values outside the int range, such as 3000000000, so CYC is then left
// at its default rather than wrapped.
if (obj_CYC != null && int.TryParse(obj_CYC.ToString(), out var_CYC)){
entity.CYC = var_CYC;
}
}

if (row.Table.Columns.Contains("BaseCyc")){
object obj_BaseCyc = row["BaseCyc"];

int var_BaseCyc;
if (obj_BaseCyc != null && int.TryParse(obj_BaseCyc.ToString(), out var_BaseCyc)){
entity.BaseCyc = var_BaseCyc;
}
}

if (row.Table.Columns.Contains("PointId")){
object obj_PointId = row["PointId"];

long var_PointId;
if (obj_PointId != null && long.TryParse(obj_PointId.ToString(), out var_PointId)){
entity.PointId = var_PointId;
}
}

if (row.Table.Columns.Contains("StationId")){
object obj_StationId = row["StationId"];

long var_StationId;
if (obj_StationId != null && long.TryParse(obj_StationId.ToString(), out var_StationId)){
entity.StationId = var_StationId;
}
}

if (row.Table.Columns.Contains("TaskId")){
object obj_TaskId = row["TaskId"];

long var_TaskId;
if (obj_TaskId != null && long.TryParse(obj_TaskId.ToString(), out var_TaskId)){
entity.TaskId = var_TaskId;
}
}

if (row.Table.Columns.Contains("BaseDirId")){
object obj_BaseDirId = row["BaseDirId"];

long var_BaseDirId;
if (obj_BaseDirId != null && long.TryParse(obj_BaseDirId.ToString(), out var_BaseDirId)){
entity.BaseDirId = var_BaseDirId;
}
}

if (row.Table.Columns.Contains("IsPublicPoint")){
object obj_IsPublicPoint = row["IsPublicPoint"];

// Unlike the numeric fields, a bool is assigned whenever the cell is non-null. A DBNull cell
// therefore still sets IsPublicPoint, to false through the fallback below.
if (obj_IsPublicPoint != null)
{
bool var_IsPublicPoint;
// bool.TryParse accepts "True" or "False" in any letter case, which is the text a boolean column's
// value produces.
if (!bool.TryParse(obj_IsPublicPoint.ToString(), out var_IsPublicPoint))
{
// Integer-coded flags land here. "1" maps to true, and everything else maps to false, including
// "0", "2", "yes" and DBNull's empty text.
var_IsPublicPoint = ( obj_IsPublicPoint.ToString() == "1");
}
entity.IsPublicPoint = var_IsPublicPoint;
}
}

if (row.Table.Columns.Contains("IsControlPoint")){
object obj_IsControlPoint = row["IsControlPoint"];

if (obj_IsControlPoint != null)
{
bool var_IsControlPoint;
if (!bool.TryParse(obj_IsControlPoint.ToString(), out var_IsControlPoint))
{
var_IsControlPoint = ( obj_IsControlPoint.ToString() == "1");
}
entity.IsControlPoint = var_IsControlPoint;
}
}

if (row.Table.Columns.Contains("Har")){
object obj_Har = row["Har"];

double var_Har;
// double.TryParse reads the text with the current culture, the same culture that a numeric cell's
// ToString writes with. So a cell holding 1.5 gives text that parses back. On failure Har keeps
// its default.
if (obj_Har != null && double.TryParse(obj_Har.ToString(), out var_Har)){
entity.Har = var_Har;
}
}

if (row.Table.Columns.Contains("Var")){
object obj_Var = row["Var"];

double var_Var;
if (obj_Var != null && double.TryParse(obj_Var.ToString(), out var_Var)){
entity.Var = var_Var;
}
}

if (row.Table.Columns.Contains("Sd")){
object obj_Sd = row["Sd"];

double var_Sd;
if (obj_Sd != null && double.TryParse(obj_Sd.ToString(), out var_Sd)){
entity.Sd = var_Sd;
}
}

if (row.Table.Columns.Contains("BaseDirName")){
object obj_BaseDirName = row["BaseDirName"];

// String fields take the cell's text as it is, so a DBNull cell becomes the empty string rather
// than null.
if (obj_BaseDirName != null)
entity.BaseDirName = row["BaseDirName"].ToString();
}

if (row.Table.Columns.Contains("BaseCycBaseDirAngle")){
object obj_BaseCycBaseDirAngle = row["BaseCycBaseDirAngle"];

double var_BaseCycBaseDirAngle;
if (obj_BaseCycBaseDirAngle != null && double.TryParse(obj_BaseCycBaseDirAngle.ToString(), out var_BaseCycBaseDirAngle)){
entity.BaseCycBaseDirAngle = var_BaseCycBaseDirAngle;
}
}

if (row.Table.Columns.Contains("ThisCycBaseDirAngle")){
object obj_ThisCycBaseDirAngle = row["ThisCycBaseDirAngle"];

double var_ThisCycBaseDirAngle;
if (obj_ThisCycBaseDirAngle != null && double.TryParse(obj_ThisCycBaseDirAngle.ToString(), out var_ThisCycBaseDirAngle)){
entity.ThisCycBaseDirAngle = var_ThisCycBaseDirAngle;
}
}

if (row.Table.Columns.Contains("ThisHar")){
object obj_ThisHar = row["ThisHar"];

double var_ThisHar;
if (obj_ThisHar != null && double.TryParse(obj_ThisHar.ToString(), out var_ThisHar)){
entity.ThisHar = var_ThisHar;
}
}

if (row.Table.Columns.Contains("BaseHar")){
object obj_BaseHar = row["BaseHar"];

double var_BaseHar;
if (obj_BaseHar != null && double.TryParse(obj_BaseHar.ToString(), out var_BaseHar)){
entity.BaseHar = var_BaseHar;
}
}

if (row.Table.Columns.Contains("dVDMeanError")){
object obj_dVDMeanError = row["dVDMeanError"];

double var_dVDMeanError;
if (obj_dVDMeanError != null && double.TryParse(obj_dVDMeanError.ToString(), out var_dVDMeanError)){
entity.dVDMeanError = var_dVDMeanError;
}
}

if (row.Table.Columns.Contains("dVDMean")){
object obj_dVDMean = row["dVDMean"];

double var_dVDMean;
if (obj_dVDMean != null && double.TryParse(obj_dVDMean.ToString(), out var_dVDMean)){
entity.dVDMean = var_dVDMean;
}
}

if (row.Table.Columns.Contains("HorizontalMovement")){
object obj_HorizontalMovement = row["HorizontalMovement"];

double var_HorizontalMovement;
if (obj_HorizontalMovement != null && double.TryParse(obj_HorizontalMovement.ToString(), out var_HorizontalMovement)){
entity.HorizontalMovement = var_HorizontalMovement;
}
}

if (row.Table.Columns.Contains("VerticalMovement")){
object obj_VerticalMovement = row["VerticalMovement"];

double var_VerticalMovement;
if (obj_VerticalMovement != null && double.TryParse(obj_VerticalMovement.ToString(), out var_VerticalMovement)){
entity.VerticalMovement = var_VerticalMovement;
}
}

if (row.Table.Columns.Contains("dZeroAngle")){
object obj_dZeroAngle = row["dZeroAngle"];

double var_dZeroAngle;
if (obj_dZeroAngle != null && double.TryParse(obj_dZeroAngle.ToString(), out var_dZeroAngle)){
entity.dZeroAngle = var_dZeroAngle;
}
}

if (row.Table.Columns.Contains("dZeroAngleSubAvg")){
object obj_dZeroAngleSubAvg = row["dZeroAngleSubAvg"];

double var_dZeroAngleSubAvg;
if (obj_dZeroAngleSubAvg != null && double.TryParse(obj_dZeroAngleSubAvg.ToString(), out var_dZeroAngleSubAvg)){
entity.dZeroAngleSubAvg = var_dZeroAngleSubAvg;
}
}

if (row.Table.Columns.Contains("dZeroAngleMean")){
object obj_dZeroAngleMean = row["dZeroAngleMean"];

double var_dZeroAngleMean;
if (obj_dZeroAngleMean != null && double.TryParse(obj_dZeroAngleMean.ToString(), out var_dZeroAngleMean)){
entity.dZeroAngleMean = var_dZeroAngleMean;
}
}

if (row.Table.Columns.Contains("dZeroAngleMeanError")){
object obj_dZeroAngleMeanError = row["dZeroAngleMeanError"];

double var_dZeroAngleMeanError;
if (obj_dZeroAngleMeanError != null && double.TryParse(obj_dZeroAngleMeanError.ToString(), out var_dZeroAngleMeanError)){
entity.dZeroAngleMeanError = var_dZeroAngleMeanError;
}
}

if (row.Table.Columns.Contains("dSd")){
object obj_dSd = row["dSd"];

double var_dSd;
if (obj_dSd != null && double.TryParse(obj_dSd.ToString(), out var_dSd)){
entity.dSd = var_dSd;
}
}

if (row.Table.Columns.Contains("AvgSd")){
object obj_AvgSd = row["AvgSd"];

double var_AvgSd;
if (obj_AvgSd != null && double.TryParse(obj_AvgSd.ToString(), out var_AvgSd)){
entity.AvgSd = var_AvgSd;
}
}

if (row.Table.Columns.Contains("CroupBySdIndex")){
object obj_CroupBySdIndex = row["CroupBySdIndex"];

int var_CroupBySdIndex;
if (obj_CroupBySdIndex != null && int.TryParse(obj_CroupBySdIndex.ToString(), out var_CroupBySdIndex)){
entity.CroupBySdIndex = var_CroupBySdIndex;
}
}

if (row.Table.Columns.Contains("StationName")){
object obj_StationName = row["StationName"];

if (obj_StationName != null)
entity.StationName = row["StationName"].ToString();
}

if (row.Table.Columns.Contains("POINT_NAME")){
object obj_POINT_NAME = row["POINT_NAME"];

if (obj_POINT_NAME != null)
entity.POINT_NAME = row["POINT_NAME"].ToString();
}

if (row.Table.Columns.Contains("ThisVd")){
object obj_ThisVd = row["ThisVd"];

double var_ThisVd;
if (obj_ThisVd != null && double.TryParse(obj_ThisVd.ToString(), out var_ThisVd)){
entity.ThisVd = var_ThisVd;
}
}

if (row.Table.Columns.Contains("BaseVd")){
object obj_BaseVd = row["BaseVd"];

double var_BaseVd;
if (obj_BaseVd != null && double.TryParse(obj_BaseVd.ToString(), out var_BaseVd)){
entity.BaseVd = var_BaseVd;
}
}

if (row.Table.Columns.Contains("dVD")){
object obj_dVD = row["dVD"];

double var_dVD;
if (obj_dVD != null && double.TryParse(obj_dVD.ToString(), out var_dVD)){
entity.dVD = var_dVD;
}
}

if (row.Table.Columns.Contains("IsSuspectedMove")){
object obj_IsSuspectedMove = row["IsSuspectedMove"];

if (obj_IsSuspectedMove != null)
{
bool var_IsSuspectedMove;
if (!bool.TryParse(obj_IsSuspectedMove.ToString(), out var_IsSuspectedMove))
{
var_IsSuspectedMove = ( obj_IsSuspectedMove.ToString() == "1");
}
entity.IsSuspectedMove = var_IsSuspectedMove;
}
}

if (row.Table.Columns.Contains("dVdSubAvgdVd")){
object obj_dVdSubAvgdVd = row["dVdSubAvgdVd"];

double var_dVdSubAvgdVd;
if (obj_dVdSubAvgdVd != null && double.TryParse(obj_dVdSubAvgdVd.ToString(), out var_dVdSubAvgdVd)){
entity.dVdSubAvgdVd = var_dVdSubAvgdVd;
}
}

if (row.Table.Columns.Contains("AcXy")){
object obj_AcXy = row["AcXy"];

double var_AcXy;
if (obj_AcXy != null && double.TryParse(obj_AcXy.ToString(), out var_AcXy)){
entity.AcXy = var_AcXy;
}
}

if (row.Table.Columns.Contains("AcZ")){
object obj_AcZ = row["AcZ"];

double var_AcZ;
if (obj_AcZ != null && double.TryParse(obj_AcZ.ToString(), out var_AcZ)){
entity.AcZ = var_AcZ;
}
}

if (row.Table.Columns.Contains("HarDiff")){
object obj_HarDiff = row["HarDiff"];

double var_HarDiff;
if (obj_HarDiff != null && double.TryParse(obj_HarDiff.ToString(), out var_HarDiff)){
entity.HarDiff = var_HarDiff;
}
}

if (row.Table.Columns.Contains("ICPRadius")){
object obj_ICPRadius = row["ICPRadius"];

double var_ICPRadius;
if (obj_ICPRadius != null && double.TryParse(obj_ICPRadius.ToString(), out var_ICPRadius)){
entity.ICPRadius = var_ICPRadius;
}
}
// Reached only when every present column was read without throwing. Properties whose text did not
// parse still hold the values PointDvd's constructor gave them.
return entity;
}
catch
{
// Any exception, including one thrown by a property setter, reaches the caller only as a null
// result, so callers must check for null before using the entity.
return null;
}
}

		public static I Clone<I>(this PointMember model) where I : PointMember, new()
{
I instance = new I();
// Values are assigned, not deep-copied, so reference-typed properties such as the name strings end
// up shared between model and the copy.
instance.IsChoosed = model.IsChoosed;
 instance.ID = model.ID;
 instance.Idex = model.Idex;
 instance.TEAM_NAME = model.TEAM_NAME;
 instance.TeamId = model.TeamId;
 instance.IsImportant = model.IsImportant;
 instance.POINT_NAME = model.POINT_NAME;
 instance.TypeOfPoint = model.TypeOfPoint;
 instance.PointId = model.PointId;
return instance;
}


		/// <summary>
		/// Uses the same column-by-column mapping as ToPointDvd, with the same defaults, the same
		/// bool fallback and the same null result on exception.
		/// </summary>
		public static PointMember ToPointMember(this DataRow row)
{
try
{
PointMember entity = new PointMember();
// If IsChoosed is stored as the integer 1, bool.TryParse fails on "1" and the fallback sets
// IsChoosed to true.
if (row.Table.Columns.Contains("IsChoosed")){
object obj_IsChoosed = row["IsChoosed"];

if (obj_IsChoosed != null)
{
bool var_IsChoosed;
if (!bool.TryParse(obj_IsChoosed.ToString(), out var_IsChoosed))
{
var_IsChoosed = ( obj_IsChoosed.ToString() == "1");
}
entity.IsChoosed = var_IsChoosed;
}
}

if (row.Table.Columns.Contains("ID")){
object obj_ID = row["ID"];

long var_ID;
if (obj_ID != null && long.TryParse(obj_ID.ToString(), out var_ID)){
entity.ID = var_ID;
}
}

if (row.Table.Columns.Contains("Idex")){
object obj_Idex = row["Idex"];

int var_Idex;
if (obj_Idex != null && int.TryParse(obj_Idex.ToString(), out var_Idex)){
entity.Idex = var_Idex;
}
}

if (row.Table.Columns.Contains("TEAM_NAME")){
object obj_TEAM_NAME = row["TEAM_NAME"];

if (obj_TEAM_NAME != null)
entity.TEAM_NAME = row["TEAM_NAME"].ToString();
}

if (row.Table.Columns.Contains("TeamId")){
object obj_TeamId = row["TeamId"];

long var_TeamId;
if (obj_TeamId != null && long.TryParse(obj_TeamId.ToString(), out var_TeamId)){
entity.TeamId = var_TeamId;
}
}

if (row.Table.Columns.Contains("IsImportant")){
object obj_IsImportant = row["IsImportant"];

if (obj_IsImportant != null)
{
bool var_IsImportant;
if (!bool.TryParse(obj_IsImportant.ToString(), out var_IsImportant))
{
var_IsImportant = ( obj_IsImportant.ToString() == "1");
}
entity.IsImportant = var_IsImportant;
}
}

if (row.Table.Columns.Contains("POINT_NAME")){
object obj_POINT_NAME = row["POINT_NAME"];

if (obj_POINT_NAME != null)
entity.POINT_NAME = row["POINT_NAME"].ToString();
}

if (row.Table.Columns.Contains("TypeOfPoint")){
object obj_TypeOfPoint = row["TypeOfPoint"];

// TypeOfPoint is kept as text, so whatever the cell holds becomes a string; a numeric 3 becomes
// "3".
if (obj_TypeOfPoint != null)
entity.TypeOfPoint = row["TypeOfPoint"].ToString();
}

if (row.Table.Columns.Contains("PointId")){
object obj_PointId = row["PointId"];

long var_PointId;
if (obj_PointId != null && long.TryParse(obj_PointId.ToString(), out var_PointId)){
entity.PointId = var_PointId;
}
}
return entity;
}
catch
{
return null;
}
}

		/// <summary>
		/// Copies the four listed properties by assignment. There is no null guard, so a null model
		/// throws.
		/// </summary>
		public static I Clone<I>(this PointNameResetSetting model) where I : PointNameResetSetting, new()
{
I instance = new I();
 instance.ID = model.ID;
 instance.SourcePointName = model.SourcePointName;
 instance.TargetPointName = model.TargetPointName;
 instance.TaskId = model.TaskId;
return instance;
}


		/// <summary>
		/// Maps a row to a PointNameResetSetting. If the table lacks SourcePointName or
		/// TargetPointName, that property keeps its constructor value. A DBNull cell in a present
		/// column yields an empty string instead.
		/// </summary>
		public static PointNameResetSetting ToPointNameResetSetting(this DataRow row)
{
try
{
PointNameResetSetting entity = new PointNameResetSetting();
if (row.Table.Columns.Contains("ID")){
object obj_ID = row["ID"];

long var_ID;
if (obj_ID != null && long.TryParse(obj_ID.ToString(), out var_ID)){
entity.ID = var_ID;
}
}

if (row.Table.Columns.Contains("SourcePointName")){
object obj_SourcePointName = row["SourcePointName"];

if (obj_SourcePointName != null)
entity.SourcePointName = row["SourcePointName"].ToString();
}

if (row.Table.Columns.Contains("TargetPointName")){
object obj_TargetPointName = row["TargetPointName"];

if (obj_TargetPointName != null)
entity.TargetPointName = row["TargetPointName"].ToString();
}

if (row.Table.Columns.Contains("TaskId")){
object obj_TaskId = row["TaskId"];

long var_TaskId;
if (obj_TaskId != null && long.TryParse(obj_TaskId.ToString(), out var_TaskId)){
entity.TaskId = var_TaskId;
}
}
return entity;
}
catch
{
return null;
}
}

		public static I Clone<I>(this PointSection model) where I : PointSection, new()
{
I instance = new I();
 instance.ID = model.ID;
 instance.POINT_NAME = model.POINT_NAME;
 instance.SectionName = model.SectionName;
 instance.IsChoosed = model.IsChoosed;
 instance.TaskId = model.TaskId;
 instance.PointId = model.PointId;
return instance;
}


		/// <summary>
		/// Row mapping for PointSection, under the same rules as the other To* methods: missing
		/// columns are skipped, failed parses keep defaults, and exceptions give null.
		/// </summary>
		public static PointSection ToPointSection(this DataRow row)
{
try
{
PointSection entity = new PointSection();
if (row.Table.Columns.Contains("ID")){
object obj_ID = row["ID"];

long var_ID;
if (obj_ID != null && long.TryParse(obj_ID.ToString(), out var_ID)){
entity.ID = var_ID;
}
}

if (row.Table.Columns.Contains("POINT_NAME")){
object obj_POINT_NAME = row["POINT_NAME"];

if (obj_POINT_NAME != null)
entity.POINT_NAME = row["POINT_NAME"].ToString();
}

if (row.Table.Columns.Contains("SectionName")){
object obj_SectionName = row["SectionName"];

if (obj_SectionName != null)
entity.SectionName = row["SectionName"].ToString();
}

if (row.Table.Columns.Contains("IsChoosed")){
object obj_IsChoosed = row["IsChoosed"];

if (obj_IsChoosed != null)
{
bool var_IsChoosed;
if (!bool.TryParse(obj_IsChoosed.ToString(), out var_IsChoosed))
{
var_IsChoosed = ( obj_IsChoosed.ToString() == "1");
}
entity.IsChoosed = var_IsChoosed;
}
}

if (row.Table.Columns.Contains("TaskId")){
object obj_TaskId = row["TaskId"];

long var_TaskId;
if (obj_TaskId != null && long.TryParse(obj_TaskId.ToString(), out var_TaskId)){
entity.TaskId = var_TaskId;
}
}

if (row.Table.Columns.Contains("PointId")){
object obj_PointId = row["PointId"];

long var_PointId;
if (obj_PointId != null && long.TryParse(obj_PointId.ToString(), out var_PointId)){
entity.PointId = var_PointId;
}
}
return entity;
}
catch
{
return null;
}
}

		/// <summary>
		/// Copies five properties by plain assignment. SectionId, TaskId and PointId are carried
		/// over unchanged.
		/// </summary>
		public static I Clone<I>(this PointSectionThreeD model) where I : PointSectionThreeD, new()
{
I instance = new I();
 instance.ID = model.ID;
 instance.POINT_NAME = model.POINT_NAME;
 instance.SectionId = model.SectionId;
 instance.TaskId = model.TaskId;
 instance.PointId = model.PointId;
return instance;
}


		/// <summary>
		/// Row mapping for PointSectionThreeD. SectionId is parsed as a long, so a cell holding
		/// text such as "A1" leaves it at its default.
		/// </summary>
		public static PointSectionThreeD ToPointSectionThreeD(this DataRow row)
{
try
{
PointSectionThreeD entity = new PointSectionThreeD();
if (row.Table.Columns.Contains("ID")){
object obj_ID = row["ID"];

long var_ID;
if (obj_ID != null && long.TryParse(obj_ID.ToString(), out var_ID)){
entity.ID = var_ID;
}
}

if (row.Table.Columns.Contains("POINT_NAME")){
object obj_POINT_NAME = row["POINT_NAME"];

if (obj_POINT_NAME != null)
entity.POINT_NAME = row["POINT_NAME"].ToString();
}

if (row.Table.Columns.Contains("SectionId")){
object obj_SectionId = row["SectionId"];

long var_SectionId;
if (obj_SectionId != null && long.TryParse(obj_SectionId.ToString(), out var_SectionId)){
entity.SectionId = var_SectionId;
}
}

if (row.Table.Columns.Contains("TaskId")){
object obj_TaskId = row["TaskId"];

long var_TaskId;
if (obj_TaskId != null && long.TryParse(obj_TaskId.ToString(), out var_TaskId)){
entity.TaskId = var_TaskId;
}
}

if (row.Table.Columns.Contains("PointId")){
object obj_PointId = row["PointId"];

long var_PointId;
if (obj_PointId != null && long.TryParse(obj_PointId.ToString(), out var_PointId)){
entity.PointId = var_PointId;
}
}
return entity;
}
catch
{
return null;
}
}

		/// <summary>
		/// Copies five listed properties. ReferCoord on this type is a string, which
		/// ToQuasiSteadyAdjustorBase fills from the cell's text, and it is copied by assignment.
		/// </summary>
		public static I Clone<I>(this QuasiSteadyAdjustorBase model) where I : QuasiSteadyAdjustorBase, new()
{
I instance = new I();
 instance.ID = model.ID;
 instance.CYC = model.CYC;
 instance.ReferCoord = model.ReferCoord;
 instance.TaskId = model.TaskId;
 instance.IsChoosed = model.IsChoosed;
return instance;
}


		/// <summary>
		/// Row mapping for QuasiSteadyAdjustorBase, under the same rules as the other To* methods.
		/// CYC is parsed as an int, so text such as "2.0" leaves it at its default.
		/// </summary>
		public static QuasiSteadyAdjustorBase ToQuasiSteadyAdjustorBase(this DataRow row)
{
try
{
QuasiSteadyAdjustorBase entity = new QuasiSteadyAdjustorBase();
if (row.Table.Columns.Contains("ID")){
object obj_ID = row["ID"];

long var_ID;
if (obj_ID != null && long.TryParse(obj_ID.ToString(), out var_ID)){
entity.ID = var_ID;
}
}

if (row.Table.Columns.Contains("CYC")){
object obj_CYC = row["CYC"];

int var_CYC;
if (obj_CYC != null && int.TryParse(obj_CYC.ToString(), out var_CYC)){
entity.CYC = var_CYC;
}
}

if (row.Table.Columns.Contains("ReferCoord")){
object obj_ReferCoord = row["ReferCoord"];

if (obj_ReferCoord != null)
entity.ReferCoord = row["ReferCoord"].ToString();
}

if (row.Table.Columns.Contains("TaskId")){
object obj_TaskId = row["TaskId"];

long var_TaskId;
if (obj_TaskId != null && long.TryParse(obj_TaskId.ToString(), out var_TaskId)){
entity.TaskId = var_TaskId;
}
}

if (row.Table.Columns.Contains("IsChoosed")){
object obj_IsChoosed = row["IsChoosed"];

if (obj_IsChoosed != null)
{
bool var_IsChoosed;
if (!bool.TryParse(obj_IsChoosed.ToString(), out var_IsChoosed))
{
// As elsewhere, an IsChoosed cell holding 0 or DBNull sets false. A missing column leaves the
// constructor's value.
var_IsChoosed = ( obj_IsChoosed.ToString() == "1");
}
entity.IsChoosed = var_IsChoosed;
}
}
return entity;
}
catch
{
return null;
}
}

		public static I Clone<I>(this ReferCoord model) where I : ReferCoord, new()
{
I instance = new I();
 instance.ID = model.ID;
 instance.ReferName = model.ReferName;
 instance.AvgSd = model.AvgSd;
 instance.AvgHar = model.AvgHar;
 instance.AvgVar = model.AvgVar;
 instance.POINT_NAME = model.POINT_NAME;
 instance.N = model.N;
 instance.E = model.E;
 instance.Z = model.Z;
 instance.IsControlPoint = model.IsControlPoint;
 instance.TaskId = model.TaskId;
 instance.PointId = model.PointId;
 instance.StationId = model.StationId;
 instance.AccXy = model.AccXy;
 instance.AccZ = model.AccZ;
 instance.SpdN = model.SpdN;
 instance.SpdE = model.SpdE;
 instance.SpdZ = model.SpdZ;
return instance;
}







    }
}
