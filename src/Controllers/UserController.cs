/*
 * Exposes HTTP endpoints under api/User that forward to a User object built on the injected
 * context: add or update, lookup by name, a name uniqueness check and an availability check.
 * Results go back as JSON, and exceptions as 400 responses with the message, except in
 * IsUserNameUnique.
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
    public class UserController : ControllerBase
    {
        private User _user;
        public UserController(DBAutoRepairsContext context)
        {
            _user = new User(context);
        }

        [HttpPost]
        [Route("AddUpdateUser")]
        public ActionResult AddUpdateUser(UserModel model)
        {
            // An invalid UserModel gets a 400 with a fixed message and never reaches User.
            if (!ModelState.IsValid) 
            {
                return BadRequest(new JsonResult("Please Provide the Required Information!"));
            }

            try
            {
                return new JsonResult(_user.AddUpdateUser(model));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("GetUserByUserName/{userName}")]
        public ActionResult GetUserByUserName(string userName)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(new JsonResult("Please Provide the Required Information!"));
            }

            try
            {
                // userName is passed from the route to User.GetUserByName unchanged.
                return new JsonResult(_user.GetUserByName(userName));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }

        [HttpGet]
        [Route("IsUserNameUnique/{userName}")]
        public bool IsUserNameUnique(string userName)
        {
            // Returns a bare bool rather than JSON; any exception yields false, so a lookup error
            // looks the same as a name that is taken.
            try
            {
                return _user.IsUserNameUnique(userName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        [HttpPost]
        [Route("IsUserAvailable")]
        public ActionResult IsUserAvailable(AuthModel user)
        {
            try
            {
                // The AuthModel is bound from the request body, and User.IsUserAvailable's result
                // is returned as JSON.
                return new JsonResult(_user.IsUserAvailable(user));
            }
            catch (Exception ex)
            {
                return BadRequest(new JsonResult(ex.Message));
            }
        }
    }
}
