/*
 * HTTP endpoints under api/Customer for customers and their vehicles. Each action hands the
 * request to one Customer object built over the injected database context, wraps the answer as
 * JSON and turns any exception into a 400 that carries the exception message. Reads use GET, and
 * so do the two deletes, which take the ID from the route.
 */
using AutoRepairSystem.Business;
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using Microsoft.AspNetCore.Mvc;
using System;

namespace AutoRepairSystem.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class CustomerController : ControllerBase
    {
        private Customer _customer;
        /// <summary>
        /// The context comes from Startup's AddDbContext registration, which is scoped to the
        /// request. A controller is created for each request, so this Customer lives exactly as
        /// long as that request's context.
        /// </summary>
        public CustomerController(DBAutoRepairsContext context)
        {
            _customer = new Customer(context);
        }

        [HttpGet]
        [Route("GetAllCustomers")]
        public ActionResult GetAllCustomers()
        {
            try
            {
                return new JsonResult(_customer.GetAllCustomers());
            }
            catch (Exception ex)
            {
                // Any failure in the business layer becomes a 400 whose body holds ex.Message. The
                // actions below handle errors the same way.
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpPost]
        [Route("AddUpdateCustomer")]
        public ActionResult AddUpdateCustomer(CustomerModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(new JsonResult("Please Provide the Required Information!"));
            }

            try
            {
                // The business method already returns an ActionResult, so its result is passed
                // through without wrapping. Tests read retValue and customerId from its body.
                return _customer.AddUpdateCustomer(model);
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpPost]
        [Route("AddUpdateVehicle")]
        public ActionResult AddUpdateVehicle(VehicleModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(new JsonResult("Please Provide the Required Information!"));
            }

            try
            {
                return new JsonResult(_customer.AddUpdateVehicle(model));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("GetVehicleList/{id}")]
        public ActionResult GetVehicleList(int id)
        {
            try
            {
                // id is a customer ID, and the answer lists that customer's vehicles. Tests expect
                // the vehicles in the order they were added.
                return new JsonResult(_customer.GetVehicleList(id));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("DeleteVehicle/{id}")]
        public ActionResult DeleteVehicle(int id)
        {
            try
            {
                // id is a vehicle ID. Tests expect the vehicle's visits and image files to be gone
                // afterwards, and expect an ID with no row to end in the catch as a 400.
                return new JsonResult(_customer.DeleteVehicle(id));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("DeleteCustomer/{id}")]
        public ActionResult DeleteCustomer(int id)
        {
            try
            {
                // Tests expect the customer's vehicles to be removed along with the customer. An
                // ID with no row, such as 999999, reaches the catch below and becomes a 400.
                return new JsonResult(_customer.DeleteCustomer(id));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }
    }
}
