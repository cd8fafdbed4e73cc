/*
 * Exposes HTTP endpoints under api/Setting for vehicle make and model lists, delegating to a
 * Setting object built on the injected context, plus a theme endpoint that copies a CSS file on
 * disk. GetAllMakeList calls ApplyDarkTheme before fetching, so listing all makes also rewrites
 * the current theme file. Exceptions come back as 400 responses carrying the message.
 */
using AutoRepairSystem.Business;
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.IO;

namespace AutoRepairSystem.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class SettingController : ControllerBase
    {
        private Setting _setting;

        public SettingController(DBAutoRepairsContext context)
        {
            _setting = new Setting(context);
        }

        [HttpGet]
        [Route("GetAllMakeList")]
        public ActionResult GetAllMakeList()
        {
            // The returned ActionResult is discarded, and ApplyDarkTheme catches its own errors,
            // so a failed theme copy does not stop the make list.
            ApplyDarkTheme();

            try
            {
                return new JsonResult(_setting.GetAllMakeList());
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("GetActiveMakeList")]
        public ActionResult GetActiveMakeList()
        {
            try
            {
                return new JsonResult(_setting.GetActiveMakeList());
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("GetModelList/{Make}")]
        public ActionResult GetModelList(string Make)
        {
            try
            {
                return new JsonResult(_setting.GetModelList(Make));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpPost]
        [Route("AddUpdateMake")]
        public ActionResult AddUpdateMake(MakeModel model)
        {
            // An invalid MakeModel gets a 400 with a fixed message and never reaches Setting.
            if (!ModelState.IsValid)
            {
                return BadRequest(new JsonResult("Please Provide the Required Information!"));
            }

            try
            {
                return new JsonResult(_setting.AddUpdateMake(model));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("ApplyDarkTheme")]
        public ActionResult ApplyDarkTheme()
        {
            try
            {
                string darkTheme = "ClientApp/dist/assets/css/mat-dark.css";
                string currentTheme = "ClientApp/dist/assets/css/CurrentTheme.css";
                
                string record;

                // The source is opened first, so a missing dark theme file throws before the
                // current theme file is cleared.
                using (var sr = new StreamReader(darkTheme))
                {
                    // Empties the target file before the writer opens it.
                    System.IO.File.WriteAllText(currentTheme, string.Empty);

                    using (var sw = new StreamWriter(currentTheme))
                    {
                        // WriteLine appends its own line terminator, so the copy ends with a
                        // newline even if the source did not.
                        while ((record = sr.ReadLine()) != null)
                        {
                            sw.WriteLine(record);
                        }
                    }
                }

                // Success returns an empty JSON string.
                return new JsonResult("");
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }
    }
}
