/*
 * Exposes HTTP endpoints that list, create, update and delete managed web panel users, set a local
 * user's password and issue a reset code. Reads need the UserSettings_Read policy and writes need
 * UserSettings_Write. Create and Update trim their input, validate it through Problem and
 * NameProblem, check that the username is unique, and then derive the password state from the
 * sign-in source. Changes to sign-in state go through PanelAuthExchange before saving. Every
 * endpoint except Delete answers with the user re-read through ToDto, which shares ToDtos with the
 * list so that configuration names are attached the same way.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Models.Enums;
using ValbeLia.Seeding;
using ValbeLia.Services.PanelUsers;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{
    /// <summary>
    /// Managed web panel sign-ins, and the saved configurations linked to each one.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class PanelUserController(AppDbContext context) : ControllerBase
    {
        /// <summary>
        /// Returned by NameProblem when a Directory user's name fails IsPlainDirectoryName.
        /// </summary>
        private const string DirectoryNameError = "Enter the directory user name on its own (for example jsmith), " +
            "without a domain or @ suffix.";
        /// <summary>
        /// Returned by NameProblem when an Entra user's name fails IsEntraName.
        /// </summary>
        private const string EntraNameError = "Enter the user's Microsoft Entra sign-in name, for example " +
            "jsmith@contoso.com.";

        // =========================================================================
        // Endpoints
        // =========================================================================

        [Authorize(Policy = "UserSettings_Read")]
        [HttpGet]
        public async Task<ActionResult<IEnumerable<PanelUserDto>>> GetItems()
        {
            // The list is read only, so it is not tracked; ToDtos then loads configuration links
            // for all listed users in a single query.
            var users = await context.PanelUser.AsNoTracking().OrderBy(u => u.Username).ToListAsync();
            return await ToDtos(users);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost]
        public async Task<ActionResult<PanelUserDto>> Create([FromBody] PanelUserSaveDto? dto)
        {
            // A missing or unreadable JSON body binds as null, which is answered with 400 before
            // any field is read.
            if (dto is null)
                return BadRequest("Invalid request");

            // Values are trimmed before validation, the uniqueness check and storage, so " jsmith
            // " is stored as "jsmith"; a null value becomes "", which Problem rejects as missing.
            var username = dto.Username?.Trim() ?? "";
            var displayName = dto.DisplayName?.Trim() ?? "";

            var problem = Problem(dto.AuthSource, username, displayName);
            if (problem is not null)
                return BadRequest(problem);

            // This compares with SQL equality, so whether names differing only in case collide
            // depends on the database collation.
            if (await context.PanelUser.AnyAsync(u => u.Username == username))
                return Conflict("A panel user already exists with this username");

            // Only Local users keep AllowEmptyPassword, start with NeedsSetup and get a reset
            // code; an Entra request with AllowEmptyPassword true is stored with false, NeedsSetup
            // false and no reset code.
            var local = dto.AuthSource == WebPanelUserAuthSource.Local;
            var user = new PanelUserModel
            {
                Id = Guid.NewGuid(),
                Username = username,
                DisplayName = displayName,
                Tags = WebPanelKeyTags.Format(dto.Tags ?? []),
                AuthSource = dto.AuthSource,
                AllowEmptyPassword = local && dto.AllowEmptyPassword,
                NeedsSetup = local,
                ResetCode = local ? PanelResetCode.New() : null,
                CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            // Runs after every sign-in field on the new user is set, so it sees the final state.
            PanelAuthExchange.StampCredentials(user);

            context.PanelUser.Add(user);
            try
            {
                await context.SaveChangesAsync();
            }
            catch (DbUpdateException)
            {
                // The Username check above catches the common case; this is the race behind it.
                return Conflict("A panel user already exists with this username");
            }

            // Re-reading through ToDto gives the response the same shape as an entry in GetItems.
            return await ToDto(user.Id);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPut("{id:guid}")]
        public async Task<ActionResult<PanelUserDto>> Update(Guid id, [FromBody] PanelUserSaveDto? dto)
        {
            if (dto is null)
                return BadRequest("Invalid request");

            // FindAsync returns a tracked entity, so the property changes below are written by
            // SaveChangesAsync.
            var user = await context.PanelUser.FindAsync(id);
            if (user is null)
                return NotFound("Panel user not found");

            var username = dto.Username?.Trim() ?? "";
            var displayName = dto.DisplayName?.Trim() ?? "";

            var problem = Problem(dto.AuthSource, username, displayName);
            if (problem is not null)
                return BadRequest(problem);

            // Only check when the Username actually changes, so re-saving without
            // renaming does not trip over its own row.
            var usernameChanged = username != user.Username;
            // Excluding the row's own Id lets a rename through when no other user holds the name.
            if (usernameChanged && await context.PanelUser.AnyAsync(u => u.Id != id && u.Username == username))
                return Conflict("A panel user already exists with this username");

            user.Username = username;
            user.DisplayName = displayName;
            // Tags are replaced as a whole by the submitted set; a null set clears them.
            user.Tags = WebPanelKeyTags.Format(dto.Tags ?? []);

            // Whether this save changes how the user signs in. When it does, the credentials
            // are stamped again.
            var previous = (user.AuthSource, user.AllowEmptyPassword, user.NeedsSetup, user.PasswordHash);

            // Changing the source resets the password state in both directions: Directory to Local
            // gives a null hash, NeedsSetup true and a new reset code; Local to Entra clears the
            // hash, the setup flag and the code.
            if (dto.AuthSource != user.AuthSource)
            {
                user.AuthSource = dto.AuthSource;

                if (dto.AuthSource == WebPanelUserAuthSource.Local)
                {
                    // Move to Password and the user sets a password themselves on next sign-in.
                    user.PasswordHash = null;
                    user.NeedsSetup = true;
                    user.ResetCode = PanelResetCode.New();
                }
                else
                {
                    // Directory and Entra users have no local password or reset code.
                    user.PasswordHash = null;
                    user.NeedsSetup = false;
                    user.ResetCode = null;
                }
            }

            // Recomputed after the source is final, so a user who is not Local always ends with
            // false whatever the request sent.
            user.AllowEmptyPassword = user.AuthSource == WebPanelUserAuthSource.Local &&
                                      dto.AllowEmptyPassword;

            // A local user who must have a password needs one before they can sign in, so
            // an empty saved password is cleared and a new setup is required.
            if (!user.AllowEmptyPassword && user.PasswordHash == "")
            {
                // The test matches only "", not a null hash. For example, a Local user with hash
                // "" whose AllowEmptyPassword is switched off gets a null hash, NeedsSetup true
                // and a new code; users with no password at all are left as they are.
                user.PasswordHash = null;
                user.NeedsSetup = true;
                user.ResetCode = PanelResetCode.New();
            }

            // The tuples are compared member by member, with the hash compared as a string value,
            // so renaming or retagging alone skips the stamp; any change to source, flags or hash
            // triggers it.
            if ((user.AuthSource, user.AllowEmptyPassword, user.NeedsSetup, user.PasswordHash) != previous)
                PanelAuthExchange.StampCredentials(user);

            try
            {
                await context.SaveChangesAsync();
            }
            catch (DbUpdateException)
            {
                // A DbUpdateException here is reported as a username conflict, matching the race
                // handling in Create.
                return Conflict("A panel user already exists with this username");
            }

            return await ToDto(id);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost("{id:guid}")]
        public async Task<ActionResult<PanelUserDto>> SetPassword(Guid id, [FromBody] PanelUserSetPasswordDto? dto)
        {
            if (dto is null)
                return BadRequest("Invalid request");

            var user = await context.PanelUser.FindAsync(id);
            if (user is null)
                return NotFound("Panel user not found");

            // Only Local users have a password held here; other sources are refused before the
            // password is examined.
            if (user.AuthSource != WebPanelUserAuthSource.Local)
                return BadRequest("This user signs in with their directory or Microsoft account. " +
                                  "Set the password there.");

            // The user's AllowEmptyPassword setting decides whether an empty password is
            // acceptable; a non-null result is the message to return.
            var error = PanelPasswordHasher.PasswordProblem(dto.Password, user.AllowEmptyPassword);
            if (error is not null)
                return BadRequest(error);

            // A null password reaches this point only if PasswordProblem accepted it, and it is
            // passed on as "".
            PanelAuthExchange.SetPassword(user, dto.Password ?? "");
            await context.SaveChangesAsync();
            return await ToDto(id);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpPost("{id:guid}")]
        public async Task<ActionResult<PanelUserDto>> IssueResetCode(Guid id)
        {
            var user = await context.PanelUser.FindAsync(id);
            if (user is null)
                return NotFound("Panel user not found");

            if (user.AuthSource != WebPanelUserAuthSource.Local)
                return BadRequest("This user signs in with their directory or Microsoft account. " +
                                  "Reset the password there.");

            // Each call discards the current hash and replaces any earlier reset code with a new
            // one, then stamps the credentials before saving.
            user.PasswordHash = null;
            user.NeedsSetup = true;
            user.ResetCode = PanelResetCode.New();
            PanelAuthExchange.StampCredentials(user);
            await context.SaveChangesAsync();

            return await ToDto(id);
        }

        [Authorize(Policy = "UserSettings_Write")]
        [HttpDelete("{id:guid}")]
        public async Task<IActionResult> Delete(Guid id)
        {
            // An unknown id gives 404; a successful delete gives 204 with no body.
            var user = await context.PanelUser.FindAsync(id);
            if (user is null)
                return NotFound("Panel user not found");

            context.PanelUser.Remove(user);
            await context.SaveChangesAsync();
            return NoContent();
        }

        // =========================================================================
        // Validation
        // =========================================================================

        // Returns the problem to show, or null when the values are acceptable.
        private static string? Problem(WebPanelUserAuthSource source, string username, string displayName)
        {
            // An integer sent for the source that is not a declared enum member is rejected here,
            // before any name rule is applied.
            if (!Enum.IsDefined(source))
                return "That sign-in source isn't valid";

            if (username.Length == 0)
                return "A Username is required";
            // The limits apply to the trimmed values: 64 characters for the Username and 128 for
            // the Display Name.
            if (username.Length > 64)
                return "The Username can be at most 64 characters";

            if (displayName.Length == 0)
                return "A Display Name is required";
            if (displayName.Length > 128)
                return "The Display Name can be at most 128 characters";

            // Only Directory and Entra names have a shape rule; a Local name is limited by length
            // alone.
            return NameProblem(source, username);
        }

        /// <summary>
        /// How a managed panel user's sign-in name must look for its sign-in
        /// source, or null when it is acceptable.
        /// </summary>
        public static string? NameProblem(WebPanelUserAuthSource source, string userId)
        {
            // When the guard on a source's arm is false, the case falls through to the discard,
            // which returns null, as Local always does.
            return source switch
            {
                WebPanelUserAuthSource.Directory when !IsPlainDirectoryName(userId) => DirectoryNameError,
                WebPanelUserAuthSource.Entra when !IsEntraName(userId) => EntraNameError,
                _ => null
            };
        }

        /// <summary>
        /// A Microsoft Entra sign-in name is an email-style
        /// <c>user@domain</c>, without spaces or a domain backslash. A plain
        /// directory user name is rejected.
        /// </summary>
        public static bool IsEntraName(string? userId)
        {
            // This rejects blank names, names with leading or trailing whitespace, and any name
            // containing a backslash, a slash or a space.
            if (string.IsNullOrWhiteSpace(userId) || userId.Trim() != userId ||
                userId.IndexOfAny(['\\', '/', ' ']) >= 0)
                return false;

            var at = userId.IndexOf('@');
            return at > 0 && at == userId.LastIndexOf('@') && at < userId.Length - 1;
        }

        public static bool IsPlainDirectoryName(string? userId)
        {
            // "jsmith" passes; "CORP\jsmith", "jsmith@corp" and " jsmith" fail. An inner space, as
            // in "j smith", is not checked.
            return !string.IsNullOrWhiteSpace(userId) &&
                   userId.IndexOfAny(['\\', '@', '/']) < 0 &&
                   userId.Trim() == userId;
        }

        // =========================================================================
        // Mapping
        // =========================================================================

        /// <summary>
        /// The DTO for one stored user, rendered through the same path every other
        /// user goes through so a single edit never disagrees with the list.
        /// </summary>
        private async Task<PanelUserDto> ToDto(Guid id)
        {
            // Pick up a configuration rename made since the previous read through this context.
            context.ChangeTracker.Clear();
            // The row is read untracked after the clear, so the values come from the database
            // rather than from the entity just saved.
            var user = await context.PanelUser.AsNoTracking().FirstAsync(u => u.Id == id);
            // Single holds because ToDtos returns exactly one DTO for each user passed in.
            return (await ToDtos([user])).Single();
        }

        private async Task<List<PanelUserDto>> ToDtos(List<PanelUserModel> users)
        {
            // Collecting the ids lets the Contains filter fetch the links for every user in one
            // query.
            var ids = users.Select(u => u.Id).ToList();

            // The part of the configuration shown on each user: its Id and its Name.
            var links = await context.ConfigurationPanelUser
                .Join(context.AudioNetworkConfiguration,
                      l => l.AudioNetworkConfigurationModelId,
                      c => c.Id,
                      (l, c) => new { l, c })
                .Where(x => ids.Contains(x.l.PanelUserId))
                .Select(x => new
                {
                    x.l.PanelUserId,
                    ConfigurationId = x.l.AudioNetworkConfigurationModelId,
                    x.c.Name
                })
                .ToListAsync();

            // NeedsSetup and ResetCode are shown only for Local users with setup pending, and
            // HasPassword only for Local users. Each user's links are filtered in memory, repeated
            // links to one configuration are collapsed, and the rest are sorted by name ignoring
            // case, so "beta" and "Alpha" come out as Alpha, beta.
            return users.Select(u => new PanelUserDto
            {
                Id = u.Id,
                Username = u.Username,
                DisplayName = u.DisplayName,
                Tags = WebPanelKeyTags.Parse(u.Tags),
                AuthSource = u.AuthSource,
                AllowEmptyPassword = u.AllowEmptyPassword,
                NeedsSetup = u.AuthSource == WebPanelUserAuthSource.Local && u.NeedsSetup,
                ResetCode = u.AuthSource == WebPanelUserAuthSource.Local && u.NeedsSetup
                    ? u.ResetCode
                    : null,
                HasPassword = u.AuthSource == WebPanelUserAuthSource.Local &&
                              PanelPasswordHasher.HasPassword(u),
                CreatedAt = u.CreatedAt,
                LastLoginAt = u.LastLoginAt,
                Configurations = links
                    .Where(l => l.PanelUserId == u.Id)
                    .DistinctBy(l => l.ConfigurationId)
                    .OrderBy(l => l.Name, StringComparer.CurrentCultureIgnoreCase)
                    .Select(l => new PanelUserConfigurationDto { Id = l.ConfigurationId, Name = l.Name })
                    .ToList()
            }).ToList();
        }
    }
}
