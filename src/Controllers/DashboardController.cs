/*
 * Exposes HTTP endpoints under api/Dashboard that wrap a Dashboard built on the injected context.
 * Read endpoints pass Dashboard lists straight through as JSON, and GetSummary bundles five of
 * them into one object. Any exception becomes a 400 whose body is the exception message.
 * UpdateStatus first rejects invalid model state with a fixed message.
 */
using AutoRepairSystem.Business;
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;

namespace AutoRepairSystem.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class DashboardController : ControllerBase
    {
        /// <summary>
        /// Built in the constructor from the controller's context, so every action queries through
        /// that same context.
        /// </summary>
        private Dashboard _dashboard;
        public DashboardController(DBAutoRepairsContext context)
        {
            _dashboard = new Dashboard(context);
        }

        [HttpGet]
        [Route("GetSummary")]
        public ActionResult GetSummary()
        {
            try
            {
                // The in-progress list is fixed to the "In-Progress" status and today's date.
                StatusModel statusModel = new StatusModel();
                statusModel.Status = "In-Progress";
                statusModel.Date = DateTime.Today;

                // Five separate queries run in sequence; if any of them throws, the whole summary
                // becomes a 400.
                var yesterday = _dashboard.GetRepairListYesterday();
                var today = _dashboard.GetRepairListToday();
                var appTomorrow = _dashboard.GetAppointmentListTomorrow();
                var appToday = _dashboard.GetAppointmentListToday();
                var inprogress = _dashboard.GetRepairListByStatus(statusModel);

                // These anonymous-type property names label the five lists in the response body.
                return new JsonResult(new { RepairListToday = today, RepairListYesterDay = yesterday, AppointmentTomorrow = appTomorrow, AppointmentListToday = appToday, InprogressListToday = inprogress });
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpPost]
        [Route("UpdateStatus")]
        public ActionResult UpdateStatus(DashboardStatusModel model)
        {
            // An invalid model gets a 400 with a fixed message and never reaches Dashboard.
            if (!ModelState.IsValid)
            {
                return BadRequest(new JsonResult("Please Provide the Required Information!"));
            }

            try
            {
                // Both outcomes of UpdateVisitStatus, including a visit that was not found, come
                // back as a normal JSON message.
                return new JsonResult(_dashboard.UpdateVisitStatus(model));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("GetAppointmentsByDate/{date}")]
        public ActionResult GetAppointmentsByDate(String date)
        {
            try
            {
                // DateTime.Parse uses the server's current culture; an unparsable string throws,
                // and the parse error is returned as a 400.
                DateTime inputDate = DateTime.Parse(date);
                return new JsonResult(_dashboard.GetAppointmentsByDate(inputDate));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("GetRepairListToday")]
        public ActionResult GetRepairListToday()
        {
            try
            {
                return new JsonResult(_dashboard.GetRepairListToday());
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("GetAppointmentListToday")]
        public ActionResult GetAppointmentListToday()
        {
            try
            {
                return new JsonResult(_dashboard.GetAppointmentListToday());
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpPost]
        [Route("GetRepairListByStatus")]
        public ActionResult GetRepairListByStatus(StatusModel statusModel)
        {
            try
            {
                return new JsonResult(_dashboard.GetRepairListByStatus(statusModel));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }
    }
}
