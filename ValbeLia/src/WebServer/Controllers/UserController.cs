/*
 * Manages the login accounts in the Login table: listing them, listing local user groups, and
 * creating, editing and deleting accounts. Each action works directly on the injected database
 * context and saves immediately, and the username is the key that create, edit and delete look
 * accounts up by. Passwords go through the Identity PasswordHasher before they are stored, so only
 * hashes are saved. Reading needs the UserSettings_Read policy and changing needs
 * UserSettings_Write.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using ValbeLia.Models;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Controller to manage BradaVik Users
    /// </summary>
    /// <param name="context">Database context</param>
    /// <param name="logger">Logger</param>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class UserController(AppDbContext context, ILogger<UserController> logger) : ControllerBase
    {
        /// <summary>
        /// Gets a List of Users
        /// </summary>
        /// <returns>The Users</returns>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<UserListDto>>> GetItems()
        {
            logger.LogInformation("Accessed User List");

            // Loads every login row into memory, then copies only the username and group id into
            // the response, so stored password hashes are not returned.
            var result = await context.Login.ToListAsync();

            var response = result;

            var newResponse = new List<UserListDto>();

            response.ForEach(result =>
            {
                newResponse.Add(new UserListDto
                {
                    Username = result.UserName,
                    GroupId = result.GroupId
                });
            });

            return newResponse;
        }

        /// <summary>
        /// Get a List of Local User Groups
        /// </summary>
        /// <returns>List of Local User Groups</returns>
        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<LocalUserGroupModel>>> GetGroups()
        {
            var result = await context.LocalUserGroup.ToListAsync();

            return result;
        }

        /// <summary>
        /// Create a user
        /// </summary>
        /// <param name="user">User to create</param>
        /// <returns>The created User or Message</returns>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<UserListDto>> Create(UserCreateDto user)
        {
            logger.LogInformation("Create New User");

            if (user == null)
            {
                return NoContent();
            }

            // A plain string comparison decides this, so "abc" against "abc " is refused.
            if (user.Password != user.ConfirmPassword)
            {
                return BadRequest("Non matching passwords");
            }

            // Counts as a duplicate only on an exact username match, and the query runs only at
            // AnyAsync below.
            var check = context.Login.Where(l => l.UserName == user.Username);

            if (await check.AnyAsync())
            {
                return BadRequest("A user already exists with the specified username");
            }

            // The plain password sits on the entity only until the hash replaces it at the
            // assignment below, before Add and SaveChanges.
            LoginModel newUser = new()
            {
                UserName = user.Username,
                Password = user.Password,
                GroupId = user.GroupId
            };

            var hasher = new PasswordHasher<LoginModel>();

            // The hasher salts each hash, so hashing the same password twice gives different
            // strings, and checking a login needs the hasher's verify step rather than a string
            // compare.
            var hashedPassword = hasher.HashPassword(newUser, user.Password);

            newUser.Password = hashedPassword;

            context.Login.Add(newUser);
            await context.SaveChangesAsync();

            return new UserListDto
            {
                Username = newUser.UserName,
                GroupId = 0
            };
        }

        /// <summary>
        /// Edits a User's Details
        /// </summary>
        /// <param name="user">User to edit</param>
        /// <returns>200 Ok or Message</returns>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut]
        public async Task<ActionResult> Edit(UserEditDto user)
        {
            logger.LogInformation("Editing User");

            if (user == null)
            {
                return NoContent();
            }

            // A null password means "keep the current one"; a confirmation is checked only when a
            // new password is given.
            if (user.Password != null && user.Password != user.ConfirmPassword)
            {
                return BadRequest("Non matching passwords");
            }

            // Returns the first match or null; an unknown username becomes a 400, not a 404.
            var find = await context.Login.Where(x => x.UserName == user.Username).FirstOrDefaultAsync();
            if (find == null)
            {
                return BadRequest("Invalid Request");
            }

            if (user.Password != null)
            {
                var hasher = new PasswordHasher<LoginModel>();
                var hashedPassword = hasher.HashPassword(find, user.Password);

                find.Password = hashedPassword;
            }

            // A GroupId of 0 means "leave the group as it is", so this action cannot set a user's
            // group to 0.
            if (user.GroupId != 0)
            {
                find.GroupId = user.GroupId;
            }

            // Marks the tracked entity as modified so SaveChanges writes its columns back,
            // including the hash and group when they were changed above.
            context.Login.Update(find);
            context.Entry(find).State = EntityState.Modified;
            await context.SaveChangesAsync();

            return Ok();
        }

        /// <summary>
        /// Delete a User
        /// </summary>
        /// <param name="Username">Username of the user to delete</param>
        /// <returns>200 Ok Signal or Message with BadRequest</returns>
        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{Username}")]
        public async Task<IActionResult> Delete(string Username)
        {
            logger.LogInformation("Deleting User {Username}", Username);

            var check = context.Login.Where(x => x.UserName == Username);

            var checkAny = await check.AnyAsync();
            // Runs two queries, and exactly one match is required: zero rows gives 400, and so do
            // two rows sharing a name, so no row is deleted in that case.
            var checkCount = await check.CountAsync();

            if (!checkAny || checkCount > 1)
            {
                return BadRequest("Invalid Request");
            }

            // FirstAsync would throw on an empty result, but the count check above has already
            // made sure one row exists.
            var result = await check.FirstAsync();

            if (result != null)
            {
                context.Login.Remove(result);
                await context.SaveChangesAsync();
            }

            return Ok();
        }
    }
}
