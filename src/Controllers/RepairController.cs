/*
 * Exposes HTTP endpoints under api/Repair that forward to a Repair object built on the injected
 * context and return its results as JSON. Most actions await Repair's asynchronous methods, while
 * DeleteImage and DeleteVisit call it synchronously. Every action turns an exception into a 400
 * carrying the exception message.
 */
using AutoRepairSystem.Business;
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AutoRepairSystem.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class RepairController : ControllerBase
    {
        private Repair _repair;
        public RepairController(DBAutoRepairsContext context)
        {
            // Repair receives the same context that the controller was given.
            _repair = new Repair(context);
        }

        [HttpGet]
        [Route("GetRepairSearchList")]
        public async Task<IActionResult> GetRepairSearchList()
        {
            try
            {
                List<RepairSearchModel> result = await _repair.GetRepairSearchList();

                return new JsonResult(result);
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }

        }

        [HttpPost]
        [Route("AddUpdateRepair")]
        public async Task<ActionResult> AddUpdateRepair([FromForm] RepairModel model)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(new JsonResult("Please Provide the Required Information!"));
            }

            try
            {
                return new JsonResult(await _repair.AddUpdateRepair(model));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("GetRepairList/{id}")]
        public async Task<IActionResult> GetRepairList(int id)
        {
            try
            {
                List<RepairModelRCV> result = await _repair.GetRepairList(id);

                return new JsonResult(result);
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }

        }

        [HttpPost]
        [Route("GetRepairListByDate")]
        public async Task<IActionResult> GetRepairListByDate(RepairDateModel model)
        {
            try
            {
                List<RepairModelRCV> result = await _repair.GetRepairListByDate(model);

                return new JsonResult(result);
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }

        }

        [HttpGet]
        [Route("GetImage/{id}")]
        public async Task<IActionResult> GetImage(int id)
        {
            try
            {
                List<FileModel> result = await _repair.GetImages(id);
                return new JsonResult(result);
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("DeleteImage/{id}")]
        public ActionResult DeleteImage(int id)
        {
            try
            {
                return new JsonResult(_repair.DeleteImage(id));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("DeleteVisit/{id}")]
        public ActionResult DeleteVisit(int id)
        {
            try
            {
                return new JsonResult(_repair.DeleteVisit(id));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }
    }
}
