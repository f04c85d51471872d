/*
 * Manager for teams and their point memberships. Memberships sit in a separate table reached
 * through PointMemberBLL and are linked by TEAM_NAME, TeamId or both. Read methods attach members
 * to Team.PointMembers: GetModel by name matches members by name, GetModel by id matches by
 * TeamId, and ListAll matches either, while ListAllNoFillMember returns teams without members.
 * UpdatePointsInTeam replaces a team's memberships, and Delete removes both the team and its
 * memberships. Each method creates its own PointMemberBLL on the same Db.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public class TeamBLL : TMOSDbManager<Team>
    {
        public TeamBLL(string db, IDBAccount dBAccount) : base(db, dBAccount)
        {
        }

        public TeamBLL(string db) : base(db)
        {
        }
        private void SetPropertiesNotNull(List<Team> list)
        {
            foreach (var item in list)
            {
                item.TEAM_NAME = item.TEAM_NAME ?? String.Empty;
                item.REMARK = item.REMARK ?? String.Empty;
            }
        }
        public override bool List(Expression<Func<Team, bool>> wherelumbda, out List<Team> list)
        {
            if (base.List(wherelumbda, out list))
            {
                SetPropertiesNotNull(list);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Deletes every team with the given name, then its memberships by name only. Memberships
        /// linked only by id stay behind, and the return value of the membership delete is ignored.
        /// </summary>
        public override bool Delete(Team te)
        {
            PointMemberBLL pointMemberBLL = new PointMemberBLL(this.Db);
            try
            {
                if (!base.Delete(t => t.TEAM_NAME == te.TEAM_NAME))
                {
                    return false;
                }
                pointMemberBLL.Delete(t => t.TEAM_NAME == te.TEAM_NAME);
                return true;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                return false;
            }
        }
        /// <summary>
        /// Removes every membership that matches the team's name or id, then inserts
        /// model.PointMembers. The result is the AddRange result alone, because the delete result
        /// is not checked. An empty PointMembers leaves the team with no memberships.
        /// </summary>
        public bool UpdatePointsInTeam(Team model)
        {
            PointMemberBLL pointMemberBLL = new PointMemberBLL(this.Db) { MsgBroadCast = this.MsgBroadCast };
            try
            {
                // Name and id are copied to locals so the delete expression captures plain values
                // instead of the model.
                string teamName = model.TEAM_NAME;
                long teamId = model.ID;
                pointMemberBLL.Delete(t => t.TEAM_NAME == teamName||t.TeamId==teamId);
                return pointMemberBLL.AddRange(model.PointMembers);
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                return false;
            }
        }

        /// <summary>
        /// Loads the first team with this name, then appends the memberships stored under that
        /// name. Members linked only by TeamId are not included.
        /// </summary>
        public bool GetModel(string Team_Name, out Team t)
        {
            PointMemberBLL pointMemberBLL = new PointMemberBLL(this.Db);
            t = null;
            if (!base.GetModel(T => T.TEAM_NAME == Team_Name, out t))
            {
                return false;
            }
            try
            {
                // If the member query fails, the method returns false with t still holding the
                // loaded team. If an exception is thrown, t is replaced by a new Team that carries
                // only the name.
                if (pointMemberBLL.List(T => T.TEAM_NAME == Team_Name, out List<PointMember> list))
                {
                    t.PointMembers.AddRange(list);
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                t = new Team() { TEAM_NAME = Team_Name };
                return false;
            }
        }
        /// <summary>
        /// Works like the name lookup, but members are matched by TeamId alone. The name is read
        /// before the try block so that the fallback Team built after an exception still carries
        /// it.
        /// </summary>
        public bool GetModel(long id, out Team t)
        {
            PointMemberBLL pointMemberBLL = new PointMemberBLL(this.Db);
            t = null;
            if (!base.GetModel(T => T.ID == id, out t))
            {
                return false;
            }
            string Team_Name = t.TEAM_NAME;
            try
            {
                long teamId = t.ID;
                if (pointMemberBLL.List(T => T.TeamId ==teamId, out List<PointMember> list))
                {
                    t.PointMembers.AddRange(list);
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                t = new Team() { TEAM_NAME = Team_Name };
                return false;
            }
        }
        /// <summary>
        /// 不填充观测点列表导出班组列表
        /// </summary>
        public bool ListAllNoFillMember(out List<Team> list)
        {
            return base.ListAll(out list);
        }
        /// <summary>
        /// Fills each team with members matched by name or id. If one team's member query fails,
        /// that team gets no members and the call still succeeds. If an exception is thrown, the
        /// whole list is discarded and replaced by an empty one.
        /// </summary>
        public override bool ListAll(out List<Team> list)
        {
            PointMemberBLL pointMemberBLL = new PointMemberBLL(this.Db) { MsgBroadCast = this.MsgBroadCast };
            if (!base.ListAll(out list))
            {
                return false;
            }
            try
            {
                foreach (var item in list)
                {
                    string teamName = item.TEAM_NAME;
                    long teamId = item.ID;
                    if (pointMemberBLL.List(tt => tt.TEAM_NAME == teamName|| tt.TeamId == teamId, out List<PointMember> pointMember))
                    {
                        item.PointMembers.AddRange(pointMember);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                this.LastException = ex;
                list = new List<Team>();
                return false;
            }
        }
    }

}
