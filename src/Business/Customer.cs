/*
 * Handles customers, their vehicles and cascading deletes over one DBAutoRepairsContext,
 * converting between TB_ entities and the Model transfer types. Reads copy entity fields into new
 * models one by one. Writes look a row up by ID with Find, then either insert a new entity or
 * overwrite the tracked one, and commit with SaveChanges. Deletion runs top-down: DeleteCustomer
 * calls DeleteVehicle for each vehicle, which removes that vehicle's file rows, visits and the
 * vehicle itself, then deletes the image files from disk. Every method uses the one injected
 * context, so tracked entities are shared by all calls on an instance.
 */
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AutoRepairSystem.Business
{
    public class Customer
    {
        /// <summary>
        /// Set once in the constructor and used by every method; each write method ends with its
        /// own SaveChanges call.
        /// </summary>
        DBAutoRepairsContext _Context;
        public Customer(DBAutoRepairsContext context)
        {
            _Context = context;
        }

        /// <summary>
        /// Loads the whole customer table into memory and maps each row field by field; an empty
        /// table yields an empty list, never null.
        /// </summary>
        public List<CustomerModel> GetAllCustomers()
        {
            List<CustomerModel> retValue = new List<CustomerModel>();
            List<TB_Customer> customers = _Context.TB_Customer.Select(x => x).ToList();

            if(customers.Count > 0)
            {
                foreach (TB_Customer customer in customers)
                {
                    CustomerModel model = new CustomerModel();
                    model.ID = customer.ID;
                    model.City = customer.City;
                    model.FirstName = customer.FirstName;
                    model.MiddleName = customer.MiddleName;
                    model.LastName = customer.LastName;
                    model.Phone = customer.Phone;
                    model.State = customer.State;
                    model.Street = customer.Street;
                    retValue.Add(model);
                }

                return retValue;
            }

            return new List<CustomerModel>();
        }

        /// <summary>
        /// Upsert keyed on model.ID. An ID that matches no row, such as 0 from a new form, inserts
        /// a customer; otherwise every editable field of the found row is overwritten, null values
        /// from the model included. Returns JSON holding the customer's ID and a message.
        /// </summary>
        public JsonResult AddUpdateCustomer(CustomerModel model)
        {
            try
            {
                String retValue = "";
                TB_Customer tB_Customer = _Context.TB_Customer.Find(model.ID);

                if (tB_Customer == null)
                {
                    tB_Customer = new TB_Customer();
                    tB_Customer.FirstName = model.FirstName;
                    tB_Customer.MiddleName = model.MiddleName;
                    tB_Customer.LastName = model.LastName;
                    tB_Customer.Phone = model.Phone;
                    tB_Customer.City = model.City;
                    tB_Customer.Street = model.Street;
                    tB_Customer.State = model.State;

                    // Only a new entity needs Add; a found entity is already tracked by the
                    // context, so SaveChanges alone saves its edits.
                    _Context.TB_Customer.Add(tB_Customer);
                    retValue = "New User Successfully Added!";
                }
                else
                {
                    tB_Customer.FirstName = model.FirstName;
                    tB_Customer.MiddleName = model.MiddleName;
                    tB_Customer.LastName = model.LastName;
                    tB_Customer.Phone = model.Phone;
                    tB_Customer.City = model.City;
                    tB_Customer.Street = model.Street;
                    tB_Customer.State = model.State;

                    retValue = "User Information Successfully Updated!";
                }

                _Context.SaveChanges();

                // Read after SaveChanges so that, for an insert, any key the database generated
                // during the save is the one returned.
                int customerId = tB_Customer.ID;

                var newObj = new { customerId, retValue };

                return new JsonResult(newObj);
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception carrying only the original message, so the
                // original exception type and stack trace are not passed on.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same upsert pattern as AddUpdateCustomer, keyed on model.ID. CustomerID is copied from
        /// the model, so an update can move a vehicle to another customer. Returns only a message
        /// string.
        /// </summary>
        public String AddUpdateVehicle(VehicleModel model)
        {
            try
            {
                String retValue = "";
                TB_Vehicle tB_Vehicle = _Context.TB_Vehicle.Find(model.ID);
                if(tB_Vehicle == null)
                {
                    tB_Vehicle = new TB_Vehicle();
                    tB_Vehicle.Year = model.Year;
                    tB_Vehicle.Make = model.Make;
                    tB_Vehicle.EngineSize = model.EngineSize;
                    tB_Vehicle.Description = model.Description;
                    tB_Vehicle.Model = model.Model;
                    tB_Vehicle.VIN = model.VIN;
                    tB_Vehicle.CustomerID = model.CustomerID;

                    _Context.TB_Vehicle.Add(tB_Vehicle);
                    retValue = "New Vehicle Successfully Added!";
                }
                else
                {
                    tB_Vehicle.Year = model.Year;
                    tB_Vehicle.Make = model.Make;
                    tB_Vehicle.EngineSize = model.EngineSize;
                    tB_Vehicle.Description = model.Description;
                    tB_Vehicle.Model = model.Model;
                    tB_Vehicle.VIN = model.VIN;
                    tB_Vehicle.CustomerID = model.CustomerID;

                    retValue = "User Information Successfully Updated!";
                }

                _Context.SaveChanges();
                return retValue;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// The filter runs in the query, so only this customer's vehicles are loaded; an unknown
        /// customerID gives an empty list.
        /// </summary>
        public List<VehicleModel> GetVehicleList(int customerID)
        {
            List<VehicleModel> retValue = new List<VehicleModel>();
            List<TB_Vehicle> vehicles = _Context.TB_Vehicle.Where(x => x.CustomerID == customerID).ToList();

            if(vehicles.Count > 0)
            {
                foreach (TB_Vehicle vehicle in vehicles)
                {
                    VehicleModel model = new VehicleModel();
                    model.ID = vehicle.ID;
                    model.CustomerID = vehicle.CustomerID;
                    model.EngineSize = vehicle.EngineSize;
                    model.Make = vehicle.Make;
                    model.Model = vehicle.Model;
                    model.VIN = vehicle.VIN;
                    model.Year = vehicle.Year;
                    model.Description = vehicle.Description;

                    retValue.Add(model);
                }

                return retValue;
            }

            return new List<VehicleModel>();
        }

        /// <summary>
        /// Gathers the vehicle's visits and every file row attached to those visits, then removes
        /// files, visits and vehicle in one SaveChanges. Only after that commit does it delete the
        /// image files under wwwroot/images, so a failed save leaves the images on disk.
        /// </summary>
        public string DeleteVehicle(int VehicleID)
        {
            try
            {
                List<TB_Visit> visits = _Context.TB_Visit.Where(x => x.VehicleID == VehicleID).ToList();
                TB_Vehicle vehicle = _Context.TB_Vehicle.Find(VehicleID);
                List<TB_File> images = new List<TB_File>();

                foreach (TB_Visit visit in visits)
                {
                    // One query per visit: a vehicle with 3 visits runs 3 file queries and
                    // concatenates the results.
                    images.AddRange(_Context.TB_File.Where(x => x.VisitID == visit.ID).ToList());
                }

                // Children are removed before their parents, following the file → visit → vehicle
                // chain.
                _Context.TB_File.RemoveRange(images);
                _Context.TB_Visit.RemoveRange(visits);
                _Context.TB_Vehicle.Remove(vehicle);
                _Context.SaveChanges();

                foreach (TB_File file in images)
                {
                    string imageName = file.ImagePath;
                    // ImagePath is treated as a name inside wwwroot/images, and the path is
                    // anchored at the process's current directory.
                    string fileName = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot/images", imageName);
                    // File.Delete does nothing for a missing file, but any other error here
                    // surfaces after the database rows are already gone.
                    System.IO.File.Delete(fileName);
                }
                return "Vehicle Information Successfully Deleted !";
            }
            catch (Exception ex)
            {
                // Rethrows the same exception object; with throw ex the stack trace restarts at
                // this line.
                throw ex;
            }
        }

        /// <summary>
        /// Each DeleteVehicle call commits on its own, so a customer with two vehicles goes through
        /// three SaveChanges calls: one per vehicle, then one for the customer row. If a later step
        /// throws, vehicles already deleted stay deleted.
        /// </summary>
        public string DeleteCustomer(int CustomerID)
        {
            try
            {
                TB_Customer customer = _Context.TB_Customer.Find(CustomerID);
                List<TB_Vehicle> vehicles = _Context.TB_Vehicle.Where(x => x.CustomerID == CustomerID).ToList();

                foreach (TB_Vehicle vehicle in vehicles)
                {
                    DeleteVehicle(vehicle.ID);
                }

                _Context.TB_Customer.Remove(customer);
                _Context.SaveChanges();

                return "Customer Information Successfully Deleted !";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
