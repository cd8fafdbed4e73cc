/*
 * Reads and writes vehicle make and model rows in the TB_Make table through the injected database
 * context. Each TB_Make row holds one make/model pair with an Active flag, so a make with several
 * models spans several rows. The read methods either map every row into a MakeModel, or return
 * distinct make names or model names drawn only from active rows. AddUpdateMake inserts or updates
 * a single row depending on whether its ID is found.
 */
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AutoRepairSystem.Business
{
    public class Setting
    {
        DBAutoRepairsContext _Context;
        public Setting(DBAutoRepairsContext context)
        {
            _Context = context;
        }

        public List<MakeModel> GetAllMakeList()
        {
            List<MakeModel> List = new List<MakeModel>();
            // Inactive rows are included here. Rows with the same make come back in whatever order
            // the database returns them.
            var query = _Context.TB_Make.Select(x => x).OrderBy(x => x.Make).ToList();

            foreach (var itm in query)
            {
                MakeModel model = new MakeModel();
                model.Make = itm.Make;
                model.Model = itm.Model;
                model.Active = itm.Active;
                model.ID = itm.ID;
                List.Add(model);
            }
            return List;
        }
        public List<String> GetActiveMakeList()
        {
            List<String> temp = new List<String>(); ;
            var query = _Context.TB_Make.Where(x => x.Active == true).OrderBy(x => x.Make).ToList();
            foreach (var itm in query)
            {
                temp.Add(itm.Make);
            }

            // A make appears once per model row, so grouping removes the repeats. LINQ GroupBy
            // yields groups in order of first appearance, so the sort by make is kept. For
            // example, Ford/Focus, Ford/Fiesta and Honda/Civic give Ford, Honda.
            List<string> list = temp.GroupBy(name => name)
                        .Select(grp => grp.FirstOrDefault())
                        .ToList();

            return list;
        }
        public List<String> GetModelList(string Make)
        {
            List<String> temp = new List<String>(); ;
            // Make must match exactly, so an unknown make gives an empty list.
            var query = _Context.TB_Make.Where(x => x.Active == true && x.Make == Make).OrderBy(x => x.Model).ToList();
            foreach (var itm in query)
            {
                temp.Add(itm.Model);
            }

            // Repeats only occur when the same make and model are stored in more than one active
            // row.
            List<string> list = temp.GroupBy(name => name)
                        .Select(grp => grp.FirstOrDefault())
                        .ToList();

            return list;
        }
        public string AddUpdateMake(MakeModel model)
        {
            try
            {
                string result = "";
                // An ID that matches no row takes the insert path. The model's ID is not copied
                // onto the new row.
                TB_Make Line = _Context.TB_Make.Find(model.ID);
                if (Line == null)
                {
                   Line = new TB_Make();
                    Line.Make = model.Make;
                    Line.Model = model.Model;
                    Line.Active = model.Active;
                    _Context.TB_Make.Add(Line);
                    result = "New Vehicle Information Successfully Added!";

                }
                else
                {
                    Line.Make = model.Make;
                    Line.Model = model.Model;
                    Line.Active = model.Active;
                    result = "Vehicle Information Successfully Updated!";
                }

                // One SaveChanges call commits either the added row or the changes tracked on the
                // found row.
                _Context.SaveChanges();
                return result;
            }
            catch (Exception ex)
            {
                // The caller receives a plain Exception that carries only the original message.
                throw new Exception(ex.Message);
            }
        }

      
    }
}
