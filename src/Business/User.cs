/*
 * Manages user accounts in TB_User and checks login credentials, storing passwords as hashes from
 * ASP.NET Core Identity's PasswordHasher. AddUpdateUser first calls IsUserNameAvailable, then
 * inserts or updates the row keyed by the model's ID. IsUserAvailable looks a user up by name and
 * verifies the supplied password against the stored hash, returning an AuthModel on success.
 * GetUserByName returns profile fields but never the password.
 */
using AutoRepairSystem.DataAccess;
using AutoRepairSystem.Models;
using Microsoft.AspNetCore.Identity;
using System;
using System.Linq;

namespace AutoRepairSystem.Business
{
    public class User
    {
        DBAutoRepairsContext _Context;
        /// <summary>
        /// Each stored hash embeds its own salt, so verification needs only the stored string and
        /// the candidate password.
        /// </summary>
        PasswordHasher<TB_User> _Hasher = new PasswordHasher<TB_User>();

        public User(DBAutoRepairsContext context)
        {
            _Context = context;
        }
        /// <summary>
        /// Inserts or updates a user. It throws when another row already holds the requested user
        /// name.
        /// </summary>
        public string AddUpdateUser(UserModel model)
        {
            //check for user name uniqueness
            if (IsUserNameAvailable(model))
            {
                try
                {
                    string result = "";
                    TB_User Line = _Context.TB_User.Find(model.ID);
                    if (Line == null)
                    {
                        Line = new TB_User();
                        Line.UserName = model.UserName;
                        Line.FirstName = model.FirstName;
                        Line.LastName = model.LastName;
                        Line.Email = model.Email;          
                        // A null password is stored as null. IsUserAvailable requires a non-null
                        // stored hash, so such an account cannot log in.
                        Line.Password = model.Password == null ? null : _Hasher.HashPassword(Line, model.Password);
                        _Context.TB_User.Add(Line);
                        result = "New User Successfully Added!";

                    }
                    else
                    {
                        Line.UserName = model.UserName;
                        Line.FirstName = model.FirstName;
                        Line.LastName = model.LastName;
                        Line.Email = model.Email;
                        // On update, a null password clears the stored hash rather than keeping
                        // the old one.
                        Line.Password = model.Password == null ? null : _Hasher.HashPassword(Line, model.Password);
                        result = "User Information Successfully Updated!";
                    }

                    _Context.SaveChanges();
                    return result;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
            else
            {
                throw new Exception("User Name already in use. Please select a different User Name.");
            }
        }
        public UserModel GetUserByName(string userName)
        {
            // Only the first row with a matching name is used. The method returns null when there
            // is none.
            var query = _Context.TB_User.Where(x => x.UserName == userName).FirstOrDefault();
            if (query != null)
            {

                UserModel model = new UserModel();
                model.UserName = query.UserName;
                model.Email = query.Email;
                model.FirstName = query.FirstName;
                model.LastName = query.LastName;
                model.ID = query.ID;
                return model;

            }
            else
            {
                return null;
            }

        }
        public bool IsUserNameAvailable(UserModel model)
        {
            // The row with the model's own ID is excluded, so keeping one's own name on update is
            // not a clash. For example, user 5 saving the name it already has matches only row 5,
            // which is skipped, so the result is true.
            var query = _Context.TB_User.Where(x => x.UserName == model.UserName && x.ID != model.ID).FirstOrDefault();
            if (query == null)
            {
                return true;
            }

            else
            {
                return false;
            }

        }
        /// <summary>
        /// Unlike IsUserNameAvailable, every row counts here, including the caller's own.
        /// </summary>
        public bool IsUserNameUnique(string name)
        {
            var query = _Context.TB_User.Where(x => x.UserName == name).FirstOrDefault();
            if (query == null)
            {
                return true;
            }

            else
            {
                return false;
            }

        }
        public AuthModel IsUserAvailable(AuthModel user)
        {
            var query = _Context.TB_User.Where(x => x.UserName == user.UserName).FirstOrDefault();
            // Any result other than Failed counts as a match, including SuccessRehashNeeded, and
            // the stored hash is left unchanged. An unknown name and a wrong password raise the
            // same message.
            if (query != null && query.Password != null && user.Password != null && _Hasher.VerifyHashedPassword(query, query.Password, user.Password) != PasswordVerificationResult.Failed)
            {

                // return user id 
                AuthModel model = new AuthModel();
                model.UserName = query.UserName;
                model.UserID = query.ID;
                // First and last names are joined with one space. A null part becomes an empty
                // string in the concatenation.
                model.FullName = query.FirstName + " " + query.LastName;
                return model;

            }
            else
            {
                throw new Exception("Incorrect User Name / Password ! ");
            }
        }
    }
}
