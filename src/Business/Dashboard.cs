using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using System;

namespace AutoRepairSystem.Business
{
    public class Dashboard
    {
        DBAutoRepairsContext _Context;
        public Dashboard(DBAutoRepairsContext context)
        {
            _Context = context;
        }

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
    }
}
