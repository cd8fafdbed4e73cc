/*
 * Handles repair visits against an Entity Framework Core context. It lists customer and vehicle
 * pairs for search, creates or updates a visit along with its uploaded images, lists and deletes
 * image records, deletes a visit with its file rows, and lists a vehicle's visits, either all of
 * them or within a date range. Every method uses the one context injected into the constructor.
 * Each write method ends with a single SaveChanges, so all changes tracked during that call are
 * committed together.
 */
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace AutoRepairSystem.Business
{
    public class Repair
    {
        /// <summary>
        /// This context is shared by every method for the lifetime of the instance, so entities
        /// tracked by one call stay tracked for later calls on the same instance.
        /// </summary>
        DBAutoRepairsContext _Context;
        public Repair(DBAutoRepairsContext context)
        {
            _Context = context;
        }

        public async Task<List<RepairSearchModel>> GetRepairSearchList()
        {
            // The inner join leaves out customers with no vehicle and repeats a customer once per
            // vehicle. For example, a customer with two vehicles yields two rows that have the
            // same "First Last" name.
            List<RepairSearchModel> Response = await _Context.TB_Customer.Join(_Context.TB_Vehicle, c => c.ID, v => v.CustomerID, (c, v) => new RepairSearchModel
            {
                CustomerID = c.ID,
                VehicleID = v.ID,
                CustomerFullName = c.FirstName + " " + c.LastName,
                Phone = c.Phone,
                Make = v.Make,
                Model = v.Model,
                Year = v.Year,
                Description = v.Description,
                EngineSize = v.EngineSize,
                VIN = v.VIN
            }).OrderBy(x => x.CustomerFullName).ToListAsync();

            return Response;
        }

        /// <summary>
        /// Find checks already-tracked entities first and then the database. An ID that matches
        /// nothing, such as 0, takes the add branch. Date.Value throws when Date is null, and that
        /// error is rethrown by the catch below.
        /// </summary>
        public async Task<string> AddUpdateRepair(RepairModel model)
        {
            try
            {
                string Response = "";
                var visit = _Context.TB_Visit.Find(model.ID);

                if (visit == null)
                {
                    visit = new TB_Visit();

                    visit.CustomerID = model.CustomerID;
                    visit.Date = model.Date.Value;
                    if (model.NextAppointment != null)
                        visit.NextAppointment = model.NextAppointment.Value;
                    else
                        visit.NextAppointment = null;
                    visit.Note = model.Note;
                    visit.Reason = model.Reason;
                    visit.Suggestion = model.Suggestion;
                    visit.WorkPerformed = model.WorkPerformed;
                    visit.UserID = model.UserID;
                    visit.VehicleID = model.VehicleID;
                    visit.Status = model.Status;
                    visit.NextAppointmentTime = model.NextAppointmentTime;

                    ICollection<TB_File> fileList = new List<TB_File>();

                    if (model.FileList != null && model.FileList.Count > 0)
                    {
                        foreach (var ufile in model.FileList)
                        {
                            // Zero-length uploads are skipped here, so they produce neither a disk
                            // file nor a database row.
                            if (ufile.Length > 0)
                            {
                                // The stored name is a new GUID plus the original extension, so
                                // "brake.PNG" is saved as "<guid>.PNG". UploadFile then checks
                                // that extension case-insensitively.
                                var fileName = Guid.NewGuid().ToString() + Path.GetExtension(ufile.FileName);
                                // If a later upload in this loop fails the extension check, the
                                // exception ends the method before SaveChanges. Files already
                                // written to disk by earlier iterations stay there.
                                await UploadFile(ufile, fileName);

                                var file = new TB_File();
                                file.CustomerID = model.CustomerID;
                                file.ImagePath = fileName;

                                fileList.Add(file);
                            }
                        }
                    }

                    // The visit's foreign key is never set on the file rows. The files are linked
                    // only through this navigation collection, and EF fills in the key when it
                    // saves.
                    visit.TB_File = fileList;

                    _Context.TB_Visit.Add(visit);

                    Response = "New Repair Information Successfully Added!";
                }
                else
                {
                    visit.CustomerID = model.CustomerID;
                    visit.Date = model.Date.Value;
                    if (model.NextAppointment != null)
                        visit.NextAppointment = model.NextAppointment.Value;
                    else
                        visit.NextAppointment = null;
                    visit.Note = model.Note;
                    visit.Reason = model.Reason;
                    visit.Suggestion = model.Suggestion;
                    visit.WorkPerformed = model.WorkPerformed;
                    visit.UserID = model.UserID;
                    visit.VehicleID = model.VehicleID;
                    visit.Status = model.Status;
                    visit.NextAppointmentTime = model.NextAppointmentTime;

                    ICollection<TB_File> fileList = new List<TB_File>();

                    if (model.FileList != null && model.FileList.Count > 0)
                    {
                        foreach (var ufile in model.FileList)
                        {
                            if (ufile.Length > 0)
                            {
                                var fileName = Guid.NewGuid().ToString() + Path.GetExtension(ufile.FileName);
                                await UploadFile(ufile, fileName);

                                var file = new TB_File();
                                file.CustomerID = model.CustomerID;
                                file.ImagePath = fileName;

                                fileList.Add(file);
                            }
                        }
                    }

                    // The assigned list holds only the files uploaded in this request.
                    visit.TB_File = fileList;

                    Response = "Repair Information Successfully Updated!";
                }

                // One save commits the visit and all of its new file rows together.
                _Context.SaveChanges();

                return Response;
            }
            catch (Exception ex)
            {
                // Callers receive a base Exception that carries only the original message. The
                // original exception type and inner exception are not kept.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Returns true after writing the file and false when the upload is null or empty.
        /// AddUpdateRepair ignores this return value. The path is built from the process's current
        /// working directory, and FileMode.Create overwrites any existing file with the same name.
        /// </summary>
        private async Task<bool> UploadFile(IFormFile ufile, string fileName)
        {
            if (ufile != null && ufile.Length > 0)
            {
                if (!new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp" }.Contains(Path.GetExtension(fileName).ToLowerInvariant()))
                    throw new Exception("Only image files (jpg, jpeg, png, gif, bmp, webp) can be uploaded.");
                var filePath = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images", fileName);

                using (var fileStream = new FileStream(filePath, FileMode.Create))
                {
                    await ufile.CopyToAsync(fileStream);
                }

                return true;
            }
            return false;
        }

        public async Task<List<FileModel>> GetImages(int CustomerID)
        {
            var FileList = new List<FileModel>();

            // Images are matched by customer, not by visit, so the result covers all of a
            // customer's visits, with the highest IDs first.
            var db_Images = await _Context.TB_File.Where(x => x.CustomerID == CustomerID).OrderByDescending(x => x.ID).ToListAsync();

            foreach (var img in db_Images)
            {
                var File = new FileModel();
                File.ID = img.ID;
                File.ImagePath = img.ImagePath;

                FileList.Add(File);
            }

            return FileList;
        }

        /// <summary>
        /// Only the database row is removed. The image file under wwwroot/images is not touched by
        /// this method. The "throw ex" below resets the exception's stack trace.
        /// </summary>
        public string DeleteImage(int ImageID)
        {
            try
            {
                var file = _Context.TB_File.Find(ImageID);

                _Context.TB_File.Remove(file);
                _Context.SaveChanges();

                return "Image successfully removed!";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string DeleteVisit(int VisitID)
        {
            try
            {
                // The visit's file rows are removed in the same SaveChanges as the visit itself,
                // so the rows and the visit are deleted together.
                List<TB_File> filelist = _Context.TB_File.Where(x => x.VisitID == VisitID).ToList();
                _Context.TB_File.RemoveRange(filelist);

                var visit = _Context.TB_Visit.Find(VisitID);
                _Context.TB_Visit.Remove(visit);

                _Context.SaveChanges();

                return "Repair Information Successfully Removed!";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task<List<RepairModelRCV>> GetRepairList(int vehicleID)
        {
            // Because this is an inner join on UserID, a visit whose user row does not exist is
            // left out of the result. Results are ordered with the highest visit ID first.
            var repairList = await _Context.TB_Visit.Join(_Context.TB_User, v => v.UserID, u => u.ID, (v, u) => new
            {
                v,
                u
            }).Where(x => x.v.VehicleID == vehicleID)
              .Select(x => new RepairModelRCV
              {
                  CustomerID = x.v.CustomerID,
                  VehicleID = x.v.VehicleID,
                  ID = x.v.ID,
                  Date = x.v.Date,
                  Reason = x.v.Reason,
                  WorkPerformed = x.v.WorkPerformed,
                  Suggestion = x.v.Suggestion,
                  Note = x.v.Note,
                  NextAppointment = x.v.NextAppointment,
                  UserID = x.v.UserID,
                  UserName = x.u.UserName,
                  NextAppointmentTime = x.v.NextAppointmentTime,
                  Status = x.v.Status
              }).OrderByDescending(x => x.ID)
              .ToListAsync();

            return repairList;
        }

        public async Task<List<RepairModelRCV>> GetRepairListByDate(RepairDateModel model)
        {
            var repairList = await _Context.TB_Visit.Join(_Context.TB_User, v => v.UserID, u => u.ID, (v, u) => new
            {
                v,
                u
            }).Where(x => x.v.VehicleID == model.VehicleID
                          && x.v.Date >= model.DateFrom && x.v.Date <= model.DateTo.AddDays(1))
              .Select(x => new RepairModelRCV
              {
                  CustomerID = x.v.CustomerID,
                  VehicleID = x.v.VehicleID,
                  ID = x.v.ID,
                  Date = x.v.Date,
                  Reason = x.v.Reason,
                  WorkPerformed = x.v.WorkPerformed,
                  Suggestion = x.v.Suggestion,
                  Note = x.v.Note,
                  NextAppointment = x.v.NextAppointment,
                  UserID = x.v.UserID,
                  UserName = x.u.UserName,
                  NextAppointmentTime = x.v.NextAppointmentTime,
                  Status = x.v.Status
              }).OrderByDescending(x => x.ID)
              .ToListAsync();

            return repairList;
        }
    }
}
