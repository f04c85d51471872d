/*
 * Keeps the reflector (prism) definitions of the selected project and lets a view add, select and
 * delete them. Built-in definitions from TMOSReflectorDefineBLL.DefaultReflectors are merged with
 * the project's database rows into tempList, a per-project cache locked by tempListLocker;
 * Reflectors holds only the database rows and AllReflectors is the full list the view searches.
 * Changing CurrentProject sets isNeedRefresh, and the next ProvideReflectors or Refresh reloads
 * from the database; otherwise the cache is reused. AddOrGet matches by prism constant and creates
 * a new row only when nothing matches.
 */
using AlveTix;
using AlveTix.OtherModel;
using APPTool = AlveTix.OtherModel.APPTool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using TMOS_DAL.MODEL;
using TsControlor.CMD;
using TsControlor.Model;

namespace TMOS_BLL
{
    public class ReflectorBLL : MsgBroadcaster, IReflectorController, IReflectorProvider
    {


        /// <summary>
        /// Backing fields for the editable Name, Prism_Constant and RefressType; setting SelectRefl
        /// overwrites them.
        /// </summary>
        private string name;
        private double prismConst;
        private TsControlor.CMD.ReflectorType refressType;

        /// <summary>
        /// Description texts of the ReflectorType values, shared by all instances and filled once
        /// by the static constructor.
        /// </summary>
        private static List<string> reflectorTypies { get; } = new List<string>();


        public List<string> ReflectorTypies => reflectorTypies;


        /// <summary>
        /// Maps ReflectorType values to their description text, filled together with
        /// reflectorTypies.
        /// </summary>
        internal static Dictionary<ReflectorType, string> ReflectorTypiesDescriptions { get; } = new Dictionary<ReflectorType, string>();

        static ReflectorBLL()
        {
            APPTool.DescriptionHelper.GetDescription<ReflectorType, DescriptionAttribute>(ReflectorTypiesDescriptions, reflectorTypies);
        }

        /// <summary>
        /// Returns an existing definition whose Prism_Constant equals the requested one. It looks
        /// first in tempList (only when db is the current project's), then in the built-in list,
        /// then in the database of db; only when none matches is reflectorDefine inserted. Matching
        /// uses exact double equality, so a request with constant -30 returns a stored -30
        /// reflector even if its name differs, and the request's name is then ignored.
        /// </summary>
        public QuariLor.CommonExecuteResult<TMOSReflectorDefine> AddOrGet(string db, TMOSReflectorDefine reflectorDefine)
        {

            TMOSReflectorDefine reflector = null;
            lock (tempListLocker)
            {
                if (CurrentProject != null && CurrentProject.DBName == db)
                {
                    if (tempList.Count > 0)
                    {
                        reflector = tempList.FirstOrDefault(t => t.Prism_Constant == reflectorDefine.Prism_Constant);
                    }
                }
            }

            if (reflector != null)
            {
                return new QuariLor.CommonExecuteResult<TMOSReflectorDefine>(reflector);
            }

            var psc=reflectorDefine.Prism_Constant;
            reflector = TMOSReflectorDefineBLL.DefaultReflectors.FirstOrDefault(t => t.Prism_Constant == psc);
            if (reflector != null)
            {
                return new QuariLor.CommonExecuteResult<TMOSReflectorDefine>(reflector);
            }

            TMOSReflectorDefineBLL blL = new TMOSReflectorDefineBLL(db);
            if (blL.GetModel(t => t.Prism_Constant == psc, out reflector) && reflector != null)
            {
                return new QuariLor.CommonExecuteResult<TMOSReflectorDefine>(reflector);
            }
            QuariLor.CommonExecuteResult<TMOSReflectorDefine> result = new QuariLor.CommonExecuteResult<TMOSReflectorDefine>();
            // Creating a new row needs a name; the error is both returned and broadcast.
            if (string.IsNullOrEmpty(reflectorDefine.NAME))
            {
                result.InnerException = new System.Exception(QuariLor.FormatHelper.GetWord("Reflector_name_must_be_filled_in"));
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }
            // The name is refused if a built-in reflector or a database row already uses it; &&
            // binds tighter than ||, so the database lookup counts only when it returned a row.
            var newName = reflectorDefine.NAME;
            //验证是否有这个名字
            if (TMOSReflectorDefineBLL.DefaultReflectors.Exists(t => t.NAME == newName) || blL.GetModel(t => t.NAME == newName, out reflector) && reflector != null)
            {
                result.InnerException = new System.Exception(QuariLor.FormatHelper.GetWord("This_reflector_name_cannot_be_used"));
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }
            if (!blL.Add(reflectorDefine))
            {
                result.InnerException = blL.LastException;
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }
            // The new row joins the cache only if db is still the current project's, so another
            // project's cache is never touched.
            lock (tempListLocker)
            {
                if (CurrentProject != null && CurrentProject.DBName == db)
                {
                    tempList.Add(reflectorDefine);
                }
            }
            return new QuariLor.CommonExecuteResult<TMOSReflectorDefine>(reflectorDefine);
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <returns>操作结果</returns>
        public QuariLor.CommonExecuteResult<ReflectorDefine> Add()
        {
            // Creates a reflectorless definition from the current Name, Prism_Constant and
            // RefressType in the current project's database; CurrentProject must be set, since its
            // DBName is read after validation.
            QuariLor.CommonExecuteResult<ReflectorDefine> result = new QuariLor.CommonExecuteResult<ReflectorDefine>();
            if (string.IsNullOrEmpty(Name))
            {
                result.InnerException = new System.Exception(QuariLor.FormatHelper.GetWord("NeedInputName"));
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }

            if (Regex.IsMatch(Name, "[\u4e00-\u9fa5]+"))
            {
                result.InnerException = new System.Exception(QuariLor.FormatHelper.GetWord("CannotUseTheName"));
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }

            //验证是否有这个名字
            if (AllReflectors.Exists(v => v.NAME == Name))
            {
                result.InnerException = new System.Exception(QuariLor.FormatHelper.GetWord("CannotUseTheName"));
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }
            //添加棱镜定义
            TMOSReflectorDefine reflectorDefine = new TMOSReflectorDefine()
            {
                RefressType = RefressType,
                NAME = Name,
                PrismType = TsControlor.CMD.BAP_PRISMTYPE.Reflectorless,
                Prism_Constant = Prism_Constant
            };
            TMOSReflectorDefineBLL _ReflectorDefineBLL = new TMOSReflectorDefineBLL(CurrentProject.DBName);
            _ReflectorDefineBLL.MsgBroadCast = risMsgBroadCast;

            if (!_ReflectorDefineBLL.Add(reflectorDefine))
            {
                result.InnerException = _ReflectorDefineBLL.LastException;
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }
            else
            {
                result.IsSuccess = true;
            }
            // On success the new definition goes into the cache and both view lists, then is
            // selected, which copies its fields back into Name, RefressType and Prism_Constant.
            lock (tempListLocker)
            {
                tempList.Add(reflectorDefine);
            }
            Reflectors.Add(reflectorDefine);
            AllReflectors.Add(reflectorDefine);

            SelectRefl = reflectorDefine;
            return result.SetContent(reflectorDefine);
        }
        /// <summary>
        /// Database rows of the current project only, without the built-in definitions.
        /// </summary>
        public ObservableRangeCollection<TMOSReflectorDefine> Reflectors { get; } = new ObservableRangeCollection<TMOSReflectorDefine>();


        /// <summary>
        /// Built-in plus database definitions, rebuilt by Refresh and searched by Add, SelectByName
        /// and GetReflector.
        /// </summary>
        public ObservableRangeCollection<TMOSReflectorDefine> AllReflectors { get; } = new ObservableRangeCollection<TMOSReflectorDefine>();

        /// <summary>
        /// The selection starts at the built-in REFLECTOR_LESS definition.
        /// </summary>
        private TMOSReflectorDefine selectRefl = TMOSReflectorDefineBLL.REFLECTOR_LESS;

        /// <summary>
        /// Set when CurrentProject changes and cleared by ProvideReflectors once it starts
        /// reloading.
        /// </summary>
        private bool isNeedRefresh = false;

        /// <summary>
        /// Built-in plus database definitions of CurrentProject; changes to it are wrapped in locks
        /// on tempListLocker.
        /// </summary>
        private List<TMOSReflectorDefine> tempList = new List<TMOSReflectorDefine>(20);

        private object tempListLocker { get; } = new object();

        public ReflectorBLL()
        {

        }
        public string Name
        {
            get => name;
            set => Set(ref name, value);
        }

        /// <summary>
        /// 棱镜误差值(mm)
        /// </summary>
        public double Prism_Constant
        {
            get => prismConst;
            set => Set(ref prismConst, value);
        }

        public ReflectorType RefressType
        {
            get => refressType;
            set => Set(ref refressType, value);
        }


        public TMOSReflectorDefine SelectRefl
        {
            get => selectRefl;
            // A non-null value copies its name, type and constant into the editable properties
            // before the selection changes; null clears only the selection and leaves those fields
            // as they were.
            set
            {
                if (value != null)
                {
                    Name = value.NAME;
                    RefressType = value.RefressType;
                    Prism_Constant = value.Prism_Constant;
                }
                Set(ref selectRefl, value);
            }
        }

        /// <summary>
        /// An unknown name leaves the selection unchanged.
        /// </summary>
        public void SelectByName(string reflName)
        {
            if (AllReflectors.Exists(r => r.NAME == reflName))
            {
                SelectRefl = AllReflectors.Find(r => r.NAME == reflName);
            }
        }
        TMOSProject currentProject;

        public TMOSProject CurrentProject
        {
            get => currentProject;
            // Any different project, null included, flags a reload; assigning the same one keeps
            // the cache.
            set
            {
                if (value != currentProject)
                {
                    isNeedRefresh = true;
                }
                currentProject = value;
            }
        }

        public void Refresh()
        {
            if (CurrentProject == null)
            {
                return;
            }
            // The flag is read before ProvideReflectors, which clears it while reloading.
            // AllReflectors is then rebuilt if a reload happened, if it is empty, or if its count
            // differs from the provider's list.
            var needRefresh = isNeedRefresh;
            List<TMOSReflectorDefine> list = ProvideReflectors(CurrentProject);
            if (needRefresh || AllReflectors.Count == 0 || AllReflectors.Count != list.Count)
            {
                AllReflectors.Clear();
                AllReflectors.AddRange(list);
            }
        }

        /// <summary>
        /// A null project yields a copy of the built-in list without touching the cache. Otherwise
        /// the project becomes current and, if no reload is pending, a copy of the cache is
        /// returned; callers always get a new list they may change.
        /// </summary>
        public List<TMOSReflectorDefine> ProvideReflectors(TMOSProject project)
        {
            if (project == null)
            {
                return new List<TMOSReflectorDefine>(TMOSReflectorDefineBLL.DefaultReflectors);
            }
            CurrentProject = project;
            if (!isNeedRefresh)
            {
                lock (tempListLocker)
                {
                    return new List<TMOSReflectorDefine>(tempList);
                }
            }
            // Reloading rebuilds the cache as the built-ins followed by the database rows; if
            // ListAll fails, the cache keeps only the built-ins and Reflectors stays empty.
            isNeedRefresh = false;
            Reflectors.Clear();

            lock (tempListLocker)
            {
                tempList.Clear();
                tempList.AddRange(TMOSReflectorDefineBLL.DefaultReflectors);
            }
            TMOSReflectorDefineBLL _ReflectorDefineBLL = new TMOSReflectorDefineBLL(project.DBName);
            _ReflectorDefineBLL.MsgBroadCast = risMsgBroadCast;
            if (_ReflectorDefineBLL.ListAll(out List<TMOSReflectorDefine> reflectorDefines))
            {
                Reflectors.AddRange(reflectorDefines);
                lock (tempListLocker)
                {
                    tempList.AddRange(reflectorDefines);
                }
            }
            return new List<TMOSReflectorDefine>(tempList);
        }
        /// <summary>
        /// 删除所选棱镜
        /// </summary>
        /// <returns>提示语</returns>
        public virtual QuariLor.CommonExecuteResult DeleteSelectReflector()
        {
            // On success the deleted definition is dropped from both view lists and the selection
            // is cleared; Name and the other fields keep its values.
            var result=DeleteSelectReflector(CurrentProject, SelectRefl);
            if (result.IsSuccess)
            {
                Reflectors.Remove(SelectRefl);
                AllReflectors.Remove(SelectRefl);
                SelectRefl = null;
            }
            return result;
        }
        /// <summary>
        /// Refuses when no project or reflector is given, when the ID is negative, which marks a
        /// built-in definition, or when a study point still refers to it by ReflectorId.
        /// </summary>
        public virtual QuariLor.CommonExecuteResult DeleteSelectReflector(TMOSProject project,TMOSReflectorDefine reflectorDefine)
        {
            if (project == null)
            {
                return new QuariLor.CommonExecuteResult(new System.Exception(QuariLor.FormatHelper.GetWord("NeedSelectProject")));
            }
            QuariLor.CommonExecuteResult result = new QuariLor.CommonExecuteResult();
            if (reflectorDefine == null)
            {
                result.InnerException = new System.Exception(QuariLor.FormatHelper.GetWord("NeedSelectReflector"));
                return result;
            }
            if (reflectorDefine.ID < 0)
            {
                return new QuariLor.CommonExecuteResult(new System.Exception(QuariLor.FormatHelper.GetWord("Cannot_delete_built_in_prism")));
            }
            //测量点也可能使用了该棱镜
            StudyPointBLL pointBLL = new StudyPointBLL(project.DBName);
            pointBLL.MsgBroadCast = risMsgBroadCast;
            var refId = reflectorDefine.ID;
            // The single & evaluates both sides, so haveit is read whatever Exists returned; only
            // a found point blocks the delete.
            if (pointBLL.Exists(p => p.ReflectorId == refId, out var haveit) & haveit)
            {
                return new QuariLor.CommonExecuteResult(new System.Exception(QuariLor.FormatHelper.GetWord("There_are_learning_points_or_control_points_using_this_reflector_deletion_failed")));
            }

            TMOSReflectorDefineBLL _ReflectorDefineBLL = new TMOSReflectorDefineBLL(project.DBName);
            _ReflectorDefineBLL.MsgBroadCast = risMsgBroadCast;
            if (!_ReflectorDefineBLL.Delete(R => R.ID == refId))
            {
                result.InnerException = _ReflectorDefineBLL.LastException;
                return result;
            }
            // Only the cache of the current project is updated; the view lists are handled by the
            // parameterless overload.
            if(project.Equals(CurrentProject))
            {
                lock (tempListLocker)
                {
                    tempList.Remove(reflectorDefine);
                }
            }
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// Looks only in AllReflectors, so definitions appear here only after Refresh or Add;
        /// IsSuccess is false and Content is null when no ID matches.
        /// </summary>
        public QuariLor.CommonExecuteResult<TMOSReflectorDefine> GetReflector(long id)
        {
            var result = AllReflectors.FirstOrDefault(t => t.ID == id);
            return new QuariLor.CommonExecuteResult<TMOSReflectorDefine>()
            {
                IsSuccess=result!=null,
                Content=result
            };
        }
    }
}
