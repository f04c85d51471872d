/*
 * Translates between adjustor names and the CalculationMethod enum, supplies the calculation
 * method descriptions found in plug-in assemblies, and looks up the stored argument text for a
 * task's adjustor. A task's adjustor name comes from its AdjustorName when that is set, and
 * otherwise from its CalculationMethod. That name then selects both the task's description and its
 * AdjustorArgs row. The description list is built once per process and shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public static class TaskExtend
    {
        /// <summary>
        /// Unknown names, including null, fall to the default branch and map to
        /// AutoSplitStAdjustor, so an unrecognised name is treated as that method.
        /// </summary>
        public static CalculationMethod GetCalculationMethod(this string adjustorName)
        {
            switch (adjustorName)
            {
                case "AutoSplitStAdjustor":
                    return CalculationMethod.AutoSplitStAdjustor;
                case "TMOSQuasiSteadyAdjustor":
                    return CalculationMethod.TMOSQuasiSteadyAdjustor;
                case "TraverInferCalculator":
                    return CalculationMethod.TraverInferCalculator;
                case "TMOSQuasiSteadyAdjustorSimple":
                    return CalculationMethod.TMOSQuasiSteadyAdjustorSimple;
                case "SurfaceFittingAdjustor":
                    return CalculationMethod.SurfaceFittingAdjustor;
                case "TraverseAdjustor":
                    return CalculationMethod.TraverseAdjustor;
                case "CalFoundationSection":
                    return CalculationMethod.CalFoundationSection;
                case "TMOSQuasiSteadyAdjustorSigma":
                    return CalculationMethod.TMOSQuasiSteadyAdjustorSigma;
                default:
                    return CalculationMethod.AutoSplitStAdjustor;
            }
        }


        /// <summary>
        /// volatile makes a thread that reads a non-null reference also see the fully built list
        /// that was published under the lock.
        /// </summary>
        static volatile List<CalMethodDescriptionAttribute> calDescripitons = null;

        static readonly object locker = new object();
        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the list is loaded, and the
        /// inner check stops two threads that both saw null from scanning the plug-ins twice. The
        /// result is kept for the life of the process, so plug-ins added later are not seen, and
        /// every caller receives the same list instance.
        /// </summary>
        public static List<CalMethodDescriptionAttribute> GetCalDescripitons()
        {
            if (calDescripitons == null)
            {
                lock (locker)
                {
                    if (calDescripitons == null)

                    {
                        var list = AlveTix.OtherModel.PlugInTool.GetDescriptions<IAdjust, TMOS_DAL.MODEL.CalMethodDescriptionAttribute>(Config.PlugInDllDir, Config.CoreDllPatterns);
                        // Sorting by Index fixes the order callers see and makes element 0 the
                        // lowest-index description, which GetCalDescription uses as its fallback.
                        calDescripitons = list.OrderBy(t => t.Index).ToList();
                    }

                }
            }
            return calDescripitons;
        }
        /// <summary>
        /// Falls back to the first description when none matches the task's adjustor name; if the
        /// description list is empty, the indexer throws.
        /// </summary>
        public static CalMethodDescriptionAttribute GetCalDescription(this TMOS_DAL.MODEL.TMOSTask task)
        {
            var tq = GetCalDescripitons().FirstOrDefault(t => t.AdjustorClassName == task.GetAdjustorName());
            if (tq != null)
            {
                return tq;
            }
            else return GetCalDescripitons()[0];
        }


        /// <summary>
        /// A non-empty AdjustorName takes precedence over CalculationMethod, so a task can name an
        /// adjustor that has no CalculationMethod member.
        /// </summary>
        public static string GetAdjustorName(this TMOSTask task)
        {
            if (!string.IsNullOrEmpty(task.AdjustorName))
            {
                return task.AdjustorName;
            }
            switch (task.CalculationMethod)
            {
                case CalculationMethod.AutoSplitStAdjustor:
                    return "AutoSplitStAdjustor";
                case CalculationMethod.TMOSQuasiSteadyAdjustor:
                    return "TMOSQuasiSteadyAdjustor";
                case CalculationMethod.TraverInferCalculator:
                    return "TraverInferCalculator";
                case CalculationMethod.TMOSQuasiSteadyAdjustorSimple:
                    return "TMOSQuasiSteadyAdjustorSimple";
                case CalculationMethod.SurfaceFittingAdjustor:
                    return "SurfaceFittingAdjustor";
                case CalculationMethod.TraverseAdjustor:
                    return "TraverseAdjustor";
                case CalculationMethod.CalFoundationSection:
                    return "CalFoundationSection";
                case CalculationMethod.TMOSQuasiSteadyAdjustorSigma:
                    return "TMOSQuasiSteadyAdjustorSigma";
                default:
                    return "AutoSplitStAdjustor";
            }
        }

        /// <summary>
        /// Opens an AdjustorArgsBLL on dbName on each call, lists the task's argument rows and
        /// returns the UserData of the first row whose AdjustorName equals the task's adjustor
        /// name; a failed query or no match gives an empty string.
        /// </summary>
        public static string GetAdjustorArgs(this TMOSTask task, string dbName)
        {
            var bll = new AdjustorArgsBLL(dbName);
            var taskId = task.ID;

            if (bll.List(t => t.TaskId == taskId, out var argList))
            {
                var adjustorArg = argList.FirstOrDefault(t => t.AdjustorName == task.GetAdjustorName());
                if (adjustorArg != null)
                {
                    return adjustorArg.UserData;
                }
                else
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Performs the same lookup but matches the given adjustorName instead of the task's own,
        /// so the arguments stored for another adjustor on the same task can be read.
        /// </summary>
        public static string GetAdjustorArgs(this TMOSTask task, string dbName, string adjustorName)
        {
            var bll = new AdjustorArgsBLL(dbName);
            var taskId = task.ID;

            if (bll.List(t => t.TaskId == taskId, out var argList))
            {
                var adjustorArg = argList.FirstOrDefault(t => t.AdjustorName == adjustorName);
                if (adjustorArg != null)
                {
                    return adjustorArg.UserData;
                }
                else
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }
    }
}
