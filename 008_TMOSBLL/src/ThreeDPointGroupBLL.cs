/*
 * Manages 3D point groups whose members are stored separately through ThreeDPointGroupMemberBLL
 * and linked by GroupId. Add, Delete, ListAll and UpdatePointsInTeam each pair a group operation
 * with the matching member operation, handing this manager's MsgBroadCast to the member manager.
 * The filtered List query only fills null names with empty strings and does not load members.
 */
using System;
using System.Collections.Generic;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class ThreeDPointGroupBLL : TMOSDbManager<ThreeDPointGroup>
    {
		public ThreeDPointGroupBLL(string db, AlveTix.IDBAccount dBAccount) : base(db, dBAccount)
        {
            
        }
        public ThreeDPointGroupBLL(string db) : base(db)
        {
        }

        /// <summary>
        /// 设置模型中的字符串值，避免是null
        /// </summary>
        /// <param name="list"></param>
        void SetPropertiesNotNull(List<ThreeDPointGroup> list)
        {
            //字符串赋值为string.Empty[主界面网格嵌套子网格时，如果父网格含有null值，那么子网格将全部显示为null值。导致出错]
            foreach (var threeDPointGroup in list)
            {
                threeDPointGroup.Name = threeDPointGroup.Name?? String.Empty;
                
                

            }

        }
        public override bool List(System.Linq.Expressions.Expression<Func<ThreeDPointGroup, bool>> wherelumbda, out List<ThreeDPointGroup> list)
        {
            var ret = base.List(wherelumbda, out list);
            if (ret)
            {
                SetPropertiesNotNull(list);
                return true;
            }
            else
            {
                return false;
            }
        }

        

        /// <summary>
        /// 单独用于更新某个分组的成员
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdatePointsInTeam(ThreeDPointGroup model)
        {
            var manager = new ThreeDPointGroupMemberBLL(Db)
            {
                MsgBroadCast = MsgBroadCast
            };
            try
            {
                // Members are replaced wholesale: every stored member of the group is deleted,
                // then the collection is stamped with the group's ID and inserted again. An empty
                // PointMembers therefore leaves the group with no members. Only an exception
                // thrown by these calls makes the method return false.
                manager.Delete(t => t.GroupId == model.ID);
                foreach (var item in model.PointMembers)
                {
                    item.GroupId = model.ID;
                }
                manager.AddRange(model.PointMembers);
                

                return true;
            }
            catch (Exception ex)
            {

                this.LastException = ex;
                return false;
            }

            

        
        }
        public override bool Delete(ThreeDPointGroup te)
        {
            var manager = new ThreeDPointGroupMemberBLL(Db)
            {
                MsgBroadCast = MsgBroadCast
            };
            try
            {
                // The group row is removed before its members. The return value is false only when
                // an exception is thrown, whatever the two deletes report.
                base.Delete(t => t.ID == te.ID);
                manager.Delete(t => t.GroupId == te.ID);
                return true;
            }
            catch (Exception ex)
            {

                this.LastException = ex;

                return false;
            }



        }
        public override bool ListAll(out List<ThreeDPointGroup> list)
        {
            var manager = new ThreeDPointGroupMemberBLL(Db)
            {
                MsgBroadCast = MsgBroadCast
            };
            // Groups are loaded first; if that fails, false is returned before any member query
            // runs.
            if (!base.ListAll(out list))
            {
                return false;
            }
            try
            {
                foreach (var model in list)
                {
                    List<ThreeDPointGroupMember> nlist;

                    // A failed member query for one group leaves that group's PointMembers as it
                    // was, and the loop moves on. Members that are found are appended to whatever
                    // the collection already holds.
                    if (manager.List(tt => tt.GroupId == model.ID, out nlist))
                    {
                        model.PointMembers.AddRange(nlist);
                    }

                }

                return true;
            }
            catch (Exception ex)
            {

                this.LastException = ex;

                // On an exception the caller gets an empty list rather than a partly filled one.
                list = new List<ThreeDPointGroup>();
                return false;
            }
        }
        public override bool Add(ThreeDPointGroup model)
        {
            var manager=new ThreeDPointGroupMemberBLL(Db)
            {
                MsgBroadCast = MsgBroadCast
            };
            // Members are stamped with model.ID only after the group row is added, and they are
            // not inserted if that add fails.
            if(!base.Add(model))
            {
                return false;
            }
            foreach (var item in model.PointMembers)
            {
                item.GroupId = model.ID;
            }
            return manager.AddRange(model.PointMembers);
        }


    }
}
