/*
 * Runs dashboard queries over visits. Each public list method builds a date or status predicate
 * and passes it to GetVisitList, which filters TB_Visit, joins each visit to its TB_User for the
 * user name and returns RepairModelRCV rows with the highest ID first. UpdateVisitStatus is the
 * only write. Day boundaries come from DateTime.Today, the server's local date.
 */
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace AutoRepairSystem.Business
{
    public class Dashboard
    {
        DBAutoRepairsContext _Context;
        public Dashboard(DBAutoRepairsContext context)
        {
            _Context = context;
        }

        /// <summary>
        /// A missing visit returns a failure message instead of throwing; only errors from the
        /// lookup or save reach the catch.
        /// </summary>
        public string UpdateVisitStatus(DashboardStatusModel model)
        {
            try
            {
                TB_Visit visit = _Context.TB_Visit.Find(model.VisitId);
                
                if(visit != null)
                {
                    visit.Status = model.Status;
                    _Context.SaveChanges();
                    return "Repair status successfully changed!";
                }
                else
                {
                    return "Repair status could not be changed, please recheck the information!";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<RepairModelRCV> GetRepairListToday()
        {
            // Half-open window from today 00:00 up to, but not including, tomorrow 00:00, so a
            // visit at 23:59 today is included and one at midnight tomorrow is not.
            return GetVisitList(x => x.Date >= DateTime.Today && x.Date < DateTime.Today.AddDays(1));
        }

        public List<RepairModelRCV> GetRepairListYesterday()
        {
            return GetVisitList(x => x.Date >= DateTime.Today.AddDays(-1) && x.Date < DateTime.Today);
        }

        public List<RepairModelRCV> GetAppointmentListToday()
        {
            return GetAppointmentsByDate(DateTime.Today);
        }

        public List<RepairModelRCV> GetAppointmentListTomorrow()
        {
            return GetAppointmentsByDate(DateTime.Today.AddDays(1));
        }

        public List<RepairModelRCV> GetAppointmentsByDate(DateTime date)
        {
            // .Date drops any time part, so a date passed in with 15:30 still covers its whole
            // calendar day.
            return GetVisitList(x => x.NextAppointment >= date.Date && x.NextAppointment < date.Date.AddDays(1));
        }

        public List<RepairModelRCV> GetRepairListByStatus(StatusModel model)
        {
            // Requires an exact status match and a visit Date on the same calendar day as
            // model.Date.
            return GetVisitList(x => x.Status == model.Status && x.Date >= model.Date.Date && x.Date < model.Date.Date.AddDays(1));
        }

        private List<RepairModelRCV> GetVisitList(Expression<Func<TB_Visit, bool>> filter)
        {
            // Inner join on UserID, so a visit whose UserID matches no TB_User row is left out of
            // every dashboard list.
            return _Context.TB_Visit.Where(filter).Join(_Context.TB_User, v => v.UserID, u => u.ID, (v, u) => new RepairModelRCV
            {
                CustomerID = v.CustomerID,
                VehicleID = v.VehicleID,
                ID = v.ID,
                Date = v.Date,
                Reason = v.Reason,
                WorkPerformed = v.WorkPerformed,
                Suggestion = v.Suggestion,
                Note = v.Note,
                NextAppointment = v.NextAppointment,
                UserID = v.UserID,
                UserName = u.UserName,
                NextAppointmentTime = v.NextAppointmentTime,
                Status = v.Status
            }).OrderByDescending(x => x.ID).ToList();
        }
    }
}
