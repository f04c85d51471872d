using TMOS_DAL.MODEL;

namespace TMOS_BLL
{

    public static partial class CloneTool
    {
        /// <summary>
        /// Builds a TMOSTask from one row, reading each setting only when the row's table has that
        /// column. A missing column or unparsable value leaves the property at whatever the
        /// TMOSTask constructor sets, so the same method works on partial selects. Column names
        /// must match exactly as written here.
        /// </summary>
        public static TMOSTask ToTMOSTask(this System.Data.DataRow row)
        {
            // Any exception while reading returns null instead of a partly filled task, so callers
            // must check for null. This includes a null row or a row with no table.
            try
            {
                var e = new TMOSTask();
                // Numeric columns are turned into text and parsed back rather than cast. The
                // database type can then be any integer, decimal or string type. For example, a
                // stored 42 or "42" gives ID 42, but "42.0" fails long parsing and leaves ID
                // unchanged.
                if (row.Table.Columns.Contains("ID"))
                {
                    var oj1 = row["ID"];
                    if (oj1 != null && long.TryParse(oj1.ToString(), out long id))
                    {
                        e.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TaskName"))
                {
                    // A database null comes back as DBNull, which is not null, so it passes this
                    // check. It then becomes an empty string in the text fields. In the parsed
                    // fields TryParse fails on it and the property keeps its default.
                    var oj1 = row["TaskName"];
                    if (oj1 != null)
                    {
                        e.TaskName = row["TaskName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("CoordAppIterateStepLen"))
                {
                    var oj1 = row["CoordAppIterateStepLen"];
                    // double.TryParse uses the current culture's number format. The decimal
                    // separator stored in the text must therefore match the culture the process
                    // runs under.
                    if (oj1 != null && double.TryParse(oj1.ToString(), out double cc))
                    {
                        e.CoordAppIterateStepLen = cc;
                    }
                }
                if (row.Table.Columns.Contains("MeasureMethod"))
                {
                    var oj1 = row["MeasureMethod"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int mm))
                    {
                        // The parsed integer is cast directly to the enum. The stored number must
                        // equal the enum member's numeric value, and any integer is accepted by
                        // the cast.
                        e.MeasureMethod = (TsControlor.Model.MsMethod)mm;
                    }
                }
                if (row.Table.Columns.Contains("TaskType"))  
                {
                    var oj1 = row["TaskType"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int type))
                    {
                        e.TaskType = (TaskType)type;
                    }
                }
                // Yes/no columns are read in two steps. First bool.TryParse accepts "True"/"False"
                // in any letter case. If that fails, only the exact text "1" counts as true. So
                // "0", an empty string from a database null, "yes" or " 1" all give false.
                if (row.Table.Columns.Contains("VariationSetSection") ) 
                {
                    var oj1 = row["VariationSetSection"];
                    if (oj1 != null )
                    {
                        // Unlike the numeric columns, an unparsable yes/no value does not leave
                        // the property alone. It always assigns false once the column exists. The
                        // order matters: the "1" test runs only after TryParse fails, because
                        // TryParse sets its out value to false on failure.
                        if (!bool.TryParse(oj1.ToString(), out bool vss))
                        {
                            vss = oj1.ToString() == "1";
                        }
                        e.VariationSetSection = vss;
                    }
                }
                if (row.Table.Columns.Contains("CoordinateSetSection")) 
                {
                    var oj1 = row["CoordinateSetSection"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse( oj1.ToString(),out bool css))
                        {
                            css = oj1.ToString() == "1";
                        }
                        e.CoordinateSetSection = css;
                    }
                }
                if (row.Table.Columns.Contains("AutoUpLoadToPlatform")) 
                {
                    var oj1 = row["AutoUpLoadToPlatform"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool AtP))
                        {
                            AtP = oj1.ToString() == "1";
                        }
                        e.AutoUpLoadToPlatform = AtP;
                    }
                }
                if (row.Table.Columns.Contains("BaseDir"))
                {
                    var oj1 = row["BaseDir"];
                    if (oj1 != null)
                    {
                        e.BaseDir = row["BaseDir"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("DateTaskName"))
                {
                    var oj1 = row["DateTaskName"];
                    if (oj1 != null)
                    {
                        e.DateTaskName = row["DateTaskName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("DefaultTeam"))
                {
                    var oj1 = row["DefaultTeam"];
                    if (oj1 != null)
                    {
                        e.DefaultTeam = row["DefaultTeam"].ToString();
                    }
                }
                // TeamId is parsed as long like ID. A non-numeric value leaves it at its default
                // rather than failing the whole row.
                if (row.Table.Columns.Contains("TeamId"))
                {
                    var oj1 = row["TeamId"];
                    if (oj1 != null && long.TryParse(oj1.ToString(), out long TD))
                    {
                        e.TeamId = TD;
                    }
                }
                if (row.Table.Columns.Contains("ReportTeam"))
                {
                    var oj1 = row["ReportTeam"];
                    if (oj1 != null)
                    {
                        e.ReportTeam  = row["ReportTeam"].ToString();
                    }
                }
               if (row.Table.Columns.Contains("AllowQuasiSteadySdDiff"))
                {
                    var oj1 = row["AllowQuasiSteadySdDiff"];
                    if (oj1 != null && double.TryParse(oj1.ToString(), out double AQS))
                    {
                        e.AllowQuasiSteadySdDiff = AQS;
                    }
                }
                if (row.Table.Columns.Contains("IsUseCoordinateBase")) 
                {
                    var oj1 = row["IsUseCoordinateBase"];
                    if (oj1 != null )
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool UCB))
                        {
                            UCB = oj1.ToString() == "1";
                        } 
                        e.IsUseCoordinateBase = UCB;
                    }
                }
                if (row.Table.Columns.Contains("IsOnlyAdjustHor")) 
                {
                    var oj1 = row["IsOnlyAdjustHor"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool AH))
                        {
                            AH = oj1.ToString() == "1";
                        }
                        e.IsOnlyAdjustHor = AH;
                    }
                }
                if (row.Table.Columns.Contains("IsUseInterationSolveMatrix")) 
                {
                    var oj1 = row["IsUseInterationSolveMatrix"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool IIM))
                        {
                            IIM = oj1.ToString() == "1";
                        }
                        e.IsUseInterationSolveMatrix = IIM;
                    }
                }
                if (row.Table.Columns.Contains("IsUseUniqueHdObs")) 
                {
                    var oj1 = row["IsUseUniqueHdObs"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool UHO))
                        {
                            UHO = oj1.ToString() == "1";
                        }
                        e.IsUseUniqueHdObs = UHO;
                    }
                }
                // StationId and StationName are read separately. Nothing here checks that they
                // refer to the same station.
                if (row.Table.Columns.Contains("StationId"))
                {
                    var oj1 = row["StationId"];
                    if (oj1 != null && long.TryParse(oj1.ToString(), out long Sd))
                    {
                        e.StationId = Sd;
                    }
                }
                if (row.Table.Columns.Contains("StationName"))
                {
                    var oj1 = row["StationName"];
                    if (oj1 != null)
                    {
                        e.StationName = row["StationName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("REMARK"))
                {
                    var oj1 = row["REMARK"];
                    if (oj1 != null)
                    {
                        e.REMARK = row["REMARK"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("AutoRun")) 
                {
                    var oj1 = row["AutoRun"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool auto))
                        {
                            auto = oj1.ToString() == "1";
                        }
                        e.AutoRun = auto;
                    }
                }
                if(row.Table.Columns.Contains("AutoDeleteUseLessCyc")) 
                {
                    var oj1 = row["AutoDeleteUseLessCyc"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool AD))
                        {
                            AD = oj1.ToString() == "1";
                        }
                        e.AutoDeleteUseLessCyc = AD;
                    }
                }
                if (row.Table.Columns.Contains("SettingName"))
                {
                    var oj1 = row["SettingName"];
                    if (oj1 != null)
                    {
                        e.SettingName = row["SettingName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("DelCpCountNoEnoughtCyc"))
                {
                    var oj1 = row["DelCpCountNoEnoughtCyc"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool de))
                        {
                            de = oj1.ToString() == "1";
                        }
                        e.DelCpCountNoEnoughtCyc = de;
                    }
                }
                // CpCountLimit is read as an int without any range check, so zero or negative
                // values pass through unchanged.
                if (row.Table.Columns.Contains("CpCountLimit"))
                {
                    var oj1 = row["CpCountLimit"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int cl))
                    {
                        e.CpCountLimit = cl;
                    }
                }
                if (row.Table.Columns.Contains("SuppleDataCycSearchRange"))
                {
                    var oj1 = row["SuppleDataCycSearchRange"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int su))
                    {
                        e.SuppleDataCycSearchRange = su;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoSuppleData"))
                {
                    var oj1 = row["IsAutoSuppleData"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool ias))
                        {
                            ias = oj1.ToString() == "1";
                        }
                        e.IsAutoSuppleData = ias;
                    }
                }
                if (row.Table.Columns.Contains("IsOnlyCalEnoughStCyc"))
                {
                    var oj1 = row["IsOnlyCalEnoughStCyc"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool Ioc))
                        {
                            Ioc = oj1.ToString() == "1";
                        }
                        e.IsOnlyCalEnoughStCyc = Ioc;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoUpdateSp"))
                {
                    var oj1 = row["IsAutoUpdateSp"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool US))
                        {
                            US = oj1.ToString() == "1";
                        }
                        e.IsAutoUpdateSp = US;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoUpdateCp"))
                {
                    var oj1 = row["IsAutoUpdateCp"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool UC))
                        {
                            UC = oj1.ToString() == "1";
                        }
                        e.IsAutoUpdateCp = UC;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoSetBaseCyc"))
                {
                    var oj1 = row["IsAutoSetBaseCyc"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool SB))
                        {
                            SB = oj1.ToString() == "1";
                        }
                        e.IsAutoSetBaseCyc = SB;
                    }
                }
                if (row.Table.Columns.Contains("IsPauseIfReflectlessOrTape"))
                {
                    var oj1 = row["IsPauseIfReflectlessOrTape"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool IT))
                        {
                            IT = oj1.ToString() == "1";
                        }
                        e.IsPauseIfReflectlessOrTape = IT;
                    }
                }
                if (row.Table.Columns.Contains("UseRemoteControl")) 
                {
                    var oj1 = row["UseRemoteControl"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool RC))
                        {
                            RC = oj1.ToString() == "1";
                        }
                        e.UseRemoteControl = RC;
                    }
                }
                if (row.Table.Columns.Contains("IsDVdToAvgdVdLimitUseFixValue")) 
                {
                    var oj1 = row["IsDVdToAvgdVdLimitUseFixValue"];
                    if (oj1 != null )
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool Limit))
                        {
                            Limit = oj1.ToString() == "1";
                        }
                        e.IsDVdToAvgdVdLimitUseFixValue = Limit;
                    }
                }
                if (row.Table.Columns.Contains("IsUseUpLoadFilter")) 
                {
                    var oj1 = row["IsUseUpLoadFilter"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool Fil))
                        {
                            Fil = oj1.ToString() == "1";
                        }
                        e.IsUseUpLoadFilter = Fil;
                    }
                }
                // The integer is cast to AlarmLeval, so the stored number must use that enum's
                // numeric values.
                if (row.Table.Columns.Contains("FilterLeval"))
                {
                    var oj1 = row["FilterLeval"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int aL))
                    {
                        e.FilterLeval = (AlarmLeval)aL;
                    }
                }
                if (row.Table.Columns.Contains("UniteMsStCount"))
                {
                    var oj1 = row["UniteMsStCount"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int sCount))
                    {
                        e.UniteMsStCount = sCount;
                    }
                }
                // The stored integer is cast to CancelUpdLoadCondition without checking that a
                // member with that value exists.
                if (row.Table.Columns.Contains("CancelUpdLoadCondition"))
                {
                    var oj1 = row["CancelUpdLoadCondition"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int IL))
                    {
                        e.CancelUpdLoadCondition = (CancelUpdLoadCondition)IL;
                    }
                }
                // Read as a double and stored as given. Nothing here scales or limits it to a
                // percentage range.
                if (row.Table.Columns.Contains("MaxOverRatePercent"))
                {
                    var oj1 = row["MaxOverRatePercent"];
                    if (oj1 != null && double.TryParse(oj1.ToString(), out double op))
                    {
                        e.MaxOverRatePercent = op;
                    }
                }
                if (row.Table.Columns.Contains("CalculationMethod"))
                {
                    var oj1 = row["CalculationMethod"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int ol))
                    {
                        e.CalculationMethod = (CalculationMethod)ol;
                    }
                }
                if (row.Table.Columns.Contains("AdjustorName"))
                {
                    var oj1 = row["AdjustorName"];
                    if (oj1 != null)
                    {
                        e.AdjustorName = row["AdjustorName"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("UniteCalTaskOneCycInterval"))
                {
                    var oj1 = row["UniteCalTaskOneCycInterval"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int ui))
                    {
                        e.UniteCalTaskOneCycInterval = ui;
                    }
                }
                if (row.Table.Columns.Contains("TaskPriority"))
                {
                    var oj1 = row["TaskPriority"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int ui))
                    {
                        e.TaskPriority = ui;
                    }
                }
                if (row.Table.Columns.Contains("MaxCyc"))
                {
                    var oj1 = row["MaxCyc"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int oz))
                    {
                        e.MaxCyc = oz;
                    }
                }
                // DateTime.TryParse uses the current culture's date format. Text written under a
                // different culture may fail and leave MaxDate at its default.
                if (row.Table.Columns.Contains("MaxDate"))
                {
                    var oj1 = row["MaxDate"];
                    if (oj1 != null && System.DateTime.TryParse(oj1.ToString(), out System.DateTime sd))
                    {
                        e.MaxDate = sd;
                    }
                }
                if (row.Table.Columns.Contains("StCount"))
                {
                    var oj1 = row["StCount"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int cn))
                    {
                        e.StCount = cn;
                    }
                }
                if (row.Table.Columns.Contains("PointCount"))
                {
                    var oj1 = row["PointCount"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int pn))
                    {
                        e.PointCount = pn;
                    }
                }
                if (row.Table.Columns.Contains("ReportDir"))
                {
                    var oj1 = row["ReportDir"];
                    if (oj1 != null)
                    {
                        e.ReportDir = row["ReportDir"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("IsAutoSendExcelEmail")) 
                {
                    var oj1 = row["IsAutoSendExcelEmail"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(),out bool se))
                        {
                            se = oj1.ToString() == "1";
                        }
                        e.IsAutoSendExcelEmail = se;
                    }
                }
                if (row.Table.Columns.Contains("IsUseAlarm"))
                {
                    var oj1 = row["IsUseAlarm"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool use))
                        {
                            use = oj1.ToString() == "1";
                        }
                        e.IsUseAlarm = use;
                    }
                }
                if (row.Table.Columns.Contains("IsUseTaskObserve")) 
                {
                    var oj1 = row["IsUseTaskObserve"];
                    if (oj1 != null)
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool ob))
                        {
                            ob = oj1.ToString() == "1";
                        }
                        e.IsUseTaskObserve = ob;
                    }
                }
                if (row.Table.Columns.Contains("IsAutoReport"))
                {
                    var oj1 = row["IsAutoReport"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool aR))
                        {
                            aR = oj1.ToString() == "1";
                        }
                        e.IsAutoReport = aR;
                    }
                }
                // Three enums below come from QuariLor.TraverseNet.Adjust. Their stored
                // integers must match that library's numeric values.
                if (row.Table.Columns.Contains("AssessStblePointMethod"))
                {
                    var oj1 = row["AssessStblePointMethod"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int Ass))
                    {
                        e.AssessStblePointMethod = (QuariLor.TraverseNet.Adjust.AssessStblePointMethod)Ass;
                    }
                }
                if (row.Table.Columns.Contains("IsContinue"))
                {
                    var oj1 = row["IsContinue"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool IC))
                        {
                            IC = oj1.ToString() == "1";
                        }
                        e.IsContinue = IC;
                    }
                }
                if (row.Table.Columns.Contains("ChCount"))
                {
                    var oj1 = row["ChCount"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int on))
                    {
                        e.ChCount = on;
                    }
                }
                if (row.Table.Columns.Contains("IsMeasureOneCyc")) 
                {
                    var oj1 = row["IsMeasureOneCyc"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool MOC))
                        {
                            MOC = oj1.ToString() == "1";
                        }
                        e.IsMeasureOneCyc = MOC;
                    }
                }
                if (row.Table.Columns.Contains("IsUseIndenpendProgressRunTask")) 
                {
                    var oj1 = row["IsUseIndenpendProgressRunTask"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool la))
                        {
                            la = oj1.ToString() == "1";
                        }
                        e.IsUseIndenpendProgressRunTask = la;
                    }
                }
                // Cast directly to PrioriAccuracyCulMethod, so the stored number must match that
                // enum's numeric values.
                if (row.Table.Columns.Contains("PrioriAccuracyCulMethod")) 
                {
                    var oj1 = row["PrioriAccuracyCulMethod"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int Pcc))
                    {
                        e.PrioriAccuracyCulMethod = (QuariLor.TraverseNet.Adjust.PrioriAccuracyCulMethod)Pcc;
                    }
                }
                if (row.Table.Columns.Contains("AcceptDisToSp"))
                {
                    var oj1 = row["AcceptDisToSp"];
                    if (oj1 != null && double.TryParse(oj1.ToString(), out double dd))
                    {
                        e.AcceptDisToSp = dd;
                    }
                }
                if (row.Table.Columns.Contains("IsAcceptDisToSpFix")) 
                {
                    var oj1 = row["IsAcceptDisToSpFix"];
                    if (oj1 != null)
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool fix))
                        {
                            fix = oj1.ToString() == "1";
                        }
                        e.IsAcceptDisToSpFix = fix;
                    }
                }
                if (row.Table.Columns.Contains("IsUseSpareCpWhileCpNoEnough")) 
                {
                    var oj1 = row["IsUseSpareCpWhileCpNoEnough"];
                    if (oj1 != null)
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool ds))
                        {
                            ds = oj1.ToString() == "1";
                        }
                        e.IsUseSpareCpWhileCpNoEnough = ds;
                    }
                }
                if (row.Table.Columns.Contains("IsUseAppendConstrain")) 
                {
                    var oj1 = row["IsUseAppendConstrain"];
                    if (oj1 != null)
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool uc))
                        {
                            uc = oj1.ToString() == "1";
                        }
                        e.IsUseAppendConstrain = uc;
                    }
                }
                if ( row.Table.Columns.Contains("IsAdjObsdataAppCorrValue")) 
                {
                    var oj1 = row["IsAdjObsdataAppCorrValue"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool df))
                        {
                            df = oj1.ToString() == "1";
                        }
                        e.IsAdjObsdataAppCorrValue = df;
                    }
                }
                if (row.Table.Columns.Contains("IsUseCentralCorrection")) 
                {
                    var oj1 = row["IsUseCentralCorrection"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(),out bool dr))
                        {
                            dr = oj1.ToString() == "1";
                        }
                        e.IsUseCentralCorrection = dr;
                    }
                }
                if(row.Table.Columns.Contains("IsUseOrglDReplacement"))
                {
                    var oj1 = row["IsUseOrglDReplacement"];
                    if(oj1!=null)
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool cy))
                        {
                            cy = oj1.ToString() == "1";
                        }
                        e.IsUseOrglDReplacement = cy;
                    }
                }
                if(row.Table.Columns.Contains("IsAlwaysUseOrglDReplacement"))
                {
                    var oj1 = row["IsAlwaysUseOrglDReplacement"];
                    if(oj1!=null)
                    {
                        if(!bool.TryParse(oj1.ToString(),out bool cu))
                        {
                            cu = oj1.ToString() == "1";
                        }
                        e.IsAlwaysUseOrglDReplacement = cu;
                    }
                }
                // The integer is cast to SelectQsPointMode, so the stored number must match that
                // enum's numeric values.
                if(row.Table.Columns.Contains("SelectQsPointMode"))
                {
                    var oj1 = row["SelectQsPointMode"];
                    if(oj1!=null&&int.TryParse(oj1.ToString(),out int sp))
                    {
                        e.SelectQsPointMode =(SelectQsPointMode)sp;
                    }
                }
                if (row.Table.Columns.Contains("DVdToAvgdVdLimit"))
                {
                    var oj1 = row["DVdToAvgdVdLimit"];
                    if (oj1 != null && double.TryParse(oj1.ToString(), out double dv))
                    {
                        e.DVdToAvgdVdLimit = dv;
                    }
                }
                if (row.Table.Columns.Contains("UseCurvatureReftCorrection")) 
                {
                    var oj1 = row["UseCurvatureReftCorrection"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool cr))
                        {
                            cr = oj1.ToString() == "1";
                        }
                        e.UseCurvatureReftCorrection = cr;
                    }
                }
                if (row.Table.Columns.Contains("IsUseExtraBsToCulAppSt")) 
                {
                    var oj1 = row["IsUseExtraBsToCulAppSt"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool ee))
                        {
                            ee = oj1.ToString() == "1";
                        }
                        e.IsUseExtraBsToCulAppSt = ee;
                    }
                }
                if (row.Table.Columns.Contains("IsUseFullCmbToCulAppSt")) 
                {
                    var oj1 = row["IsUseFullCmbToCulAppSt"];
                    if (oj1 != null)
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool t))
                        {
                            t = oj1.ToString() == "1";
                        }
                        e.IsUseFullCmbToCulAppSt = t;
                    }
                }
                if (row.Table.Columns.Contains("QsAdjdNEThreshold"))
                {
                    var oj1 = row["QsAdjdNEThreshold"];
                    if (oj1 != null && double.TryParse(oj1.ToString(), out double Qs))
                    {
                        e.QsAdjdNEThreshold = Qs;
                    }
                }
                if (row.Table.Columns.Contains("UseZeroAngle") )
                {
                    var oj1 = row["UseZeroAngle"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool o))
                        {
                            o = oj1.ToString() == "1";
                        }
                        e.UseZeroAngle = o;
                    }
                }
                if (row.Table.Columns.Contains("ReCalStudyPoint"))
                {
                    var oj1 = row["ReCalStudyPoint"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool pp))
                        {
                            pp = oj1.ToString() == "1";
                        }
                        e.ReCalStudyPoint = pp;
                    }
                }
                if (row.Table.Columns.Contains("UseIteration")) 
                {
                    var oj1 = row["UseIteration"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool d))
                        {
                            d = oj1.ToString() == "1";
                        }
                        e.UseIteration = d;
                    }
                }
                // MaxIterationTimes is stored as parsed, so zero or negative values are kept as
                // they are.
                if (row.Table.Columns.Contains("MaxIterationTimes"))
                {
                    var oj1 = row["MaxIterationTimes"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int dc))
                    {
                        e.MaxIterationTimes = dc;
                    }
                }
                if (row.Table.Columns.Contains("DVPV"))
                {
                    var oj1 = row["DVPV"];
                    if (oj1 != null && double.TryParse(oj1.ToString(), out double dvp))
                    {
                        e.DVPV = dvp;
                    }
                }
                if (row.Table.Columns.Contains("CalAdjustAcc")) 
                {
                    var oj1 = row["CalAdjustAcc"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool ad))
                        {
                            ad = oj1.ToString() == "1";
                        }
                        e.CalAdjustAcc = ad;
                    }
                }
                if (row.Table.Columns.Contains("NezCombAdj")) 
                {
                    var oj1 = row["NezCombAdj"];
                    if (oj1 != null )
                    {
                        if(!bool.TryParse(oj1.ToString(), out bool dz))
                        {
                            dz = oj1.ToString() == "1";
                        }
                        e.NezCombAdj = dz;
                    }
                }
                // Cast directly to SetWeightMethod, so the stored number must match that enum's
                // numeric values.
                if (row.Table.Columns.Contains("SetWeightMethod")) 
                {
                    var oj1 = row["SetWeightMethod"];
                    if (oj1 != null && int.TryParse(oj1.ToString(), out int sw))
                    {
                        e.SetWeightMethod = (QuariLor.TraverseNet.Adjust.SetWeightMethod)sw;
                    }
                }
                if (row.Table.Columns.Contains("InferTraverFirst"))
                {
                    var oj1 = row["InferTraverFirst"];
                    if (oj1 != null)
                    {
                        if (!bool.TryParse(oj1.ToString(), out bool it))
                        {
                            it = oj1.ToString() == "1";
                        }
                        e.InferTraverFirst = it;
                    }
                }
                // Returned only when every column read above finished without an exception.
                return e;

            }
            catch { return null; }
        }

        public static I Clone<I>(this Team model) where I : Team, new()
        {
            var Team = new I()
            {
                ID = model.ID,
                TEAM_NAME = model.TEAM_NAME,
                REMARK = model.REMARK,
            };
            return Team;
        }

        /// <summary>
        /// Same column-optional reading as ToTMOSTask, for the three team columns. A database null
        /// gives an empty string for the name and remark. Any exception returns null.
        /// </summary>
        public static Team ToTeam(this System.Data.DataRow row)
        {
            try
            {
                var e = new Team();
                if (row.Table.Columns.Contains("ID"))
                {
                    var oj1 = row["ID"];
                    // An ID that cannot be read as a long leaves e.ID at its default rather than
                    // rejecting the row.
                    if (oj1 != null && long.TryParse(oj1.ToString(), out long id))
                    {
                        e.ID = id;
                    }
                }
                if (row.Table.Columns.Contains("TEAM_NAME"))
                {
                    var oj1 = row["TEAM_NAME"];
                    if (oj1 != null)
                    {
                        e.TEAM_NAME = row["TEAM_NAME"].ToString();
                    }
                }
                if (row.Table.Columns.Contains("REMARK"))
                {
                    var oj1 = row["REMARK"];
                    if (oj1 != null)
                    {
                        e.REMARK = row["REMARK"].ToString();
                    }
                }
                return e;
            }
            catch { return null; }
        }


        /// <summary>
        /// Copies the instrument-to-task assignment fields into a new instance of I. Only the nine
        /// listed properties are copied, so members added to TaskInstrument later must be added
        /// here or they will keep their defaults. The source must not be null.
        /// </summary>
        public static I Clone<I>(this TaskInstrument model) where I : TaskInstrument, new()
        {
            var i = new I()
            {
                ID = model.ID,
                StationName = model.StationName,
                StationId = model.StationId,
                TeamName = model.TeamName,
                TeamId = model.TeamId,
                BaseDir = model.BaseDir,
                MaxCYC = model.MaxCYC,
                NextCYC = model.NextCYC,
                TaskId = model.TaskId,
            };
            return i;
        }
    }
}
