/*
 * Signs users in and out through cookie authentication, either as local accounts whose passwords
 * are checked against salted hashes in the database, or as directory accounts bound over LDAP.
 * Login picks the path from the requested domain, and both paths issue the cookie and then store
 * the domain, user name, roles and serialized claims in the session. Me later rebuilds the
 * caller's per-section permissions from those session values, so it only answers after a login in
 * the same session. ChangePassword works only for local accounts and rewrites the stored hash.
 */
using System.Net;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.DirectoryServices.Protocols;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using ValbeLia.Models;
using ValbeLia.Security;
using ValbeLia.WebServer.DataTransferObjects;
using ValbeLia.WebServer.Utils;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class AuthenticationController : ControllerBase
{
   /// <summary>
   /// Database context shared by every action, holding the local logins, configured domains and
   /// group-to-section access rows.
   /// </summary>
   private AppDbContext _context;
   private ILogger<AuthenticationController> _logger;
   private const string Success = "success";

   public AuthenticationController(AppDbContext context, ILogger<AuthenticationController> logger)
   {
      _context = context;
      _logger = logger;
   }

   [AllowAnonymous]
   [HttpPost]
   public async Task<ActionResult<LoginResponseDto>> Login(
      [FromBody] LoginRequestDto loginRequest)
   {
      // The exact string "local" selects the database login; any other value, including an empty
      // one, is looked up as a configured directory domain.
      if (loginRequest.Domain == "local")
         return await LoginLocal(loginRequest);

      return await LoginDomain(loginRequest);
   }
   
   [HttpGet]
   [Authorize]
   public ActionResult<MeResponseDto> Me()
   {
      // These session keys are written only at the end of LoginLocal or LoginDomain, so a valid
      // cookie without them still gets 401 below.
      var domain = HttpContext.Session.GetString("Domain");
      var username = HttpContext.Session.GetString("UserName");
      var roles = HttpContext.Session.GetString("Roles");
      string[]? myUserGroups = roles?.Split(",");
      var permissions = HttpContext.Session.GetString("Permissions");
      // The stored permissions JSON is only checked for presence here; the returned map is rebuilt
      // from scratch below.
      if (permissions is null || myUserGroups is null || username is null || domain is null)
         return Unauthorized();
      
      Dictionary<string, string> tempPerm = new Dictionary<string, string>();
      // Local users get Admin on every policy name, matching the claims issued in LoginLocal.
      if (domain == "local")
      {
         AuthorizationPolicies.Policies.ForEach(policyName =>
         {
            tempPerm.Add(policyName, AccessLevels.Admin.ToString());
         });
      }
      else
      {
         // Group names come from the comma-joined Roles value, so the permissions reflect the
         // database rows as they are now, not as they were at login.
         var myPerms = _context.ActiveDirectoryGroup.Where(ad => myUserGroups.Contains(ad.GroupName));

         // A directory user none of whose groups still has a row ends up unauthorized even though
         // the cookie is valid.
         if (!myPerms.Any())
         {
            _logger.LogError("Died Here!");
            return Unauthorized();
         }
         foreach (var perms in myPerms)
         {
            // NoAccess rows add no entry, so a section reached only through such rows is absent
            // from the map.
            if (perms.AccessLevel != AccessLevels.NoAccess)
            {
               string higherPermission = perms.AccessLevel.ToString();
               string existingPermission;
               // Admin, once recorded for a section, is kept; any other level is overwritten by
               // the next row for that section. Example: rows Read then Write give Write, while
               // Admin then Read stays Admin.
               if (tempPerm.TryGetValue(perms.Section, out existingPermission))
               {
                  if (existingPermission == AccessLevels.Admin.ToString())
                     continue;
               }

               tempPerm[perms.Section] = higherPermission;
            }
         }
      }

      return new MeResponseDto() { Username = username, Roles = myUserGroups, Permissions = tempPerm };
   }

   [Authorize]
   [HttpPost]
   public async Task<ActionResult<LoginResponseDto>> Logout()
   {
      // Signs out the default authentication scheme, removing the cookie; the session values are
      // not changed here.
      await HttpContext.SignOutAsync();
      
      return new LoginResponseDto()
      {
         Response = Success,
      };
   }
   
   [Authorize]
   [HttpPost]
   public async Task<ActionResult> ChangePassword([FromBody] ChangePasswordRequestDto request)
   {
      // Only local (built-in) administrator accounts can authenticate with a
      // password set in this service's database. Domain accounts authenticate
      // against Active Directory, so their passwords are not changed here.
      if (HttpContext.Session.GetString("Domain") != "local")
         return BadRequest("Only local accounts can change their password here.");

      string? userName = HttpContext.Session.GetString("UserName");
      // The session user name, not anything in the request body, picks the account whose password
      // is changed.
      var user = userName == null
         ? null
         : await _context.Login.FirstOrDefaultAsync(u => u.UserName == userName);

      if (user == null)
         return Unauthorized();

      // The current password is verified before the new ones are compared, so a wrong current
      // password is reported first.
      var hasher = new PasswordHasher<LoginModel>();
      if (hasher.VerifyHashedPassword(user, user.Password, request.CurrentPassword) ==
          PasswordVerificationResult.Failed)
         return BadRequest("The current password is incorrect.");

      if (request.NewPassword != request.ConfirmPassword)
         return BadRequest("The new passwords don't match.");

      if (request.NewPassword.Length < 8)
         return BadRequest("The new password must be at least 8 characters.");

      if (request.NewPassword == request.CurrentPassword ||
          request.NewPassword == "admin") // never allow resetting to the weak default
         return BadRequest("Choose a password that differs from the current one.");

      // HashPassword produces a new salted hash, and saving the tracked entity writes it back.
      user.Password = hasher.HashPassword(user, request.NewPassword);
      await _context.SaveChangesAsync();

      _logger.LogWarning("Local User {User} changed their password at {Time}", user.UserName, DateTime.UtcNow);

      return Ok();
   }

   private async Task<ActionResult<LoginResponseDto>> LoginLocal(LoginRequestDto loginRequest)
   {
      AuthenticationProperties authProperties = new AuthenticationProperties();
      
      // An unknown user name and a wrong password both return the same bare 401.
      var user = await _context.Login.FirstOrDefaultAsync(u => u.UserName == loginRequest.Username);
      if (user == null)
         return Unauthorized();
      
      // Verify the supplied password against the stored hash instead of
      // comparing passwords directly.
      var passwordHasher = new PasswordHasher<LoginModel>();
      if (passwordHasher.VerifyHashedPassword(user, user.Password, loginRequest.Password)
             .Equals(PasswordVerificationResult.Failed))
         return Unauthorized();

      // The role claim carries the same "LocalAdministrator" value that is stored in the session
      // and returned to the client.
      var claims = new List<Claim>
      {
         new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", user.UserName),
         // Assigning built-in role
         new ("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", "LocalAdministrator"),
      };
      
      // Every policy name gets an Admin claim, so local accounts pass every policy that checks
      // these claims.
      AuthorizationPolicies.Policies.ForEach(policyName =>
      {
         claims.Add(new Claim(policyName, AccessLevels.Admin.ToString()));
      });
      
      var claimsIdentity = new ClaimsIdentity( claims, "Cookies");
      
      // Empty authentication properties leave persistence and expiry to the cookie handler's
      // configured defaults.
      await HttpContext.SignInAsync("Cookies", new ClaimsPrincipal(claimsIdentity), authProperties);
      
      _logger.LogWarning("Local User {Email} logged in at {Time}",
         user.UserName, DateTime.UtcNow);
      
      // The session is filled only after sign-in succeeds; Me relies on all four keys being
      // present.
      HttpContext.Session.SetString("Domain", loginRequest.Domain);
      HttpContext.Session.SetString("UserName", user.UserName);
      HttpContext.Session.SetString("Roles", "LocalAdministrator");
      HttpContext.Session.SetString("Permissions", JsonSerializer.Serialize(claims));
      
      return new LoginResponseDto()
      {
         Response = Success,
         Domain = "local",
         Username = user.UserName,
         Roles = new[] { "LocalAdministrator" }
      };
   }

   private async Task<ActionResult<LoginResponseDto>> LoginDomain(LoginRequestDto loginRequest)
   {
      AuthenticationProperties authProperties = new AuthenticationProperties();

      // A directory bind with an empty password is an unauthenticated bind and
      // would succeed without proving the user's identity.
      if (string.IsNullOrEmpty(loginRequest.Password))
         return Unauthorized();

      // The domain name must match a configured row; if several rows match, the first one returned
      // is used.
      var domains = _context.Domain.Where(domain => domain.Domain == loginRequest.Domain);
      if (!await domains.AnyAsync())
         return Unauthorized();

      var domain = await domains.FirstAsync();

      try
      {
         // Bind or search failures throw out of GetLdapGroups and are turned into a 400 by the
         // catch below rather than a 401.
         List<string> myGroups = GetLdapGroups(domain, loginRequest);

         var myPerms = _context.ActiveDirectoryGroup.Where(ad => myGroups.Contains(ad.GroupName));

         // An empty group list, for example when the search found no single entry, makes this
         // query empty and the login is refused.
         if (!await myPerms.AnyAsync())
            return Unauthorized();

         List<Claim> claims = new List<Claim>
         {
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", loginRequest.Username)
         };

         // A group with rows for several sections still yields one role claim. Each later
         // enumeration of myPerms runs the query again.
         var rolesEnum = myPerms.AsEnumerable().DistinctBy(perm => perm.GroupName).Select(perm => perm.GroupName);
         List<string> rolesList = new List<string>();
         foreach (var role in rolesEnum)
         {
            rolesList.Add(role);
            claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", role));
         }
         
         // One claim per row, so a section reached through two groups gets two claims with
         // possibly different levels.
         foreach (var perm in myPerms)
         {
            claims.Add(new Claim(perm.Section, perm.AccessLevel.ToString()));
         }
         
         var claimsIdentity = new ClaimsIdentity( claims, "Cookies");
      
         await HttpContext.SignInAsync("Cookies", new ClaimsPrincipal(claimsIdentity), authProperties);
      
         _logger.LogInformation("LDAP User {MyUserName} of groups {MyUserGroup} logged in at {Time}", loginRequest.Username, string.Join(",", rolesList), DateTime.UtcNow);

         HttpContext.Session.SetString("Domain", loginRequest.Domain);
         HttpContext.Session.SetString("UserName", loginRequest.Username);
         HttpContext.Session.SetString("Roles", string.Join(",", rolesList));
         // The claims list is serialized as stored; Me only checks that it is there.
         HttpContext.Session.SetString("Permissions", JsonSerializer.Serialize(claims));

         return new LoginResponseDto()
         {
            Response = Success,
            Domain = loginRequest.Domain,
            Username = loginRequest.Username,
            Roles = rolesList.ToArray()
         };
      }
      catch (Exception e)
      {
         // Any exception from LDAP, the database or sign-in ends as an empty 400, with details
         // only in the log.
         _logger.LogError(e, "Error logging in.");
         return BadRequest();
      }
   }
   
   /// <summary>
   /// Authenticates against the directory server specified by the matching
   /// DomainModel row and returns the user's group (role) memberships.
   /// </summary>
   private static List<string> GetLdapGroups(DomainModel domain, LoginRequestDto loginRequest)
   {
      List<string> myGroups = new();

      // Explicit, platform-appropriate auth type: Negotiate on Windows, Basic elsewhere.
      AuthType authType = OperatingSystem.IsWindows() ? AuthType.Negotiate : AuthType.Basic;

      // Server address and port come from the domain row; the credential carries the login domain
      // as its domain part.
      var ldapConnection = new LdapConnection(new LdapDirectoryIdentifier(domain.LdapServerIp, domain.LdapServerPort))
      {
         AuthType = authType,
         Credential = new System.Net.NetworkCredential(loginRequest.Username, loginRequest.Password, loginRequest.Domain),
      };

      // Referrals are not followed, so entries held on other servers are not returned by the
      // search.
      ldapConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;

      // A Basic (simple) bind sends the password as is, so the connection is
      // encrypted first: LDAPS on its standard port, StartTLS otherwise.
      if (authType == AuthType.Basic)
      {
         if (domain.LdapServerPort == 636)
            ldapConnection.SessionOptions.SecureSocketLayer = true;
         else
            ldapConnection.SessionOptions.StartTransportLayerSecurity(null);
      }

      // Bind throws when the credentials are rejected, which is what makes this method fail for a
      // bad password.
      ldapConnection.Bind();

      // Escape the user-supplied account name before interpolating it into the
      // filter, so a crafted username cannot rewrite the query (LDAP injection).
      string filter = "(&(SAMAccountName=" + LdapFilter.Escape(loginRequest.Username) + ")(objectcategory=person)(objectClass=user))";
      string[] searchAttributes = { "memberOf" };
      
      SearchRequest search = new SearchRequest(domain.BaseDn, filter, System.DirectoryServices.Protocols.SearchScope.Subtree, searchAttributes);
      SearchResponse searchResponse = (SearchResponse)ldapConnection.SendRequest(search);
      
      // Zero or several matching entries give an empty list, and the caller then refuses the
      // login.
      if (searchResponse.Entries.Count == 1)
      {
         SearchResultEntry searchEntry = searchResponse.Entries[0];
         // Each memberOf value is a distinguished name; only its first component is used for the
         // group name.
         for (int i = 0; i < searchEntry.Attributes["memberOf"].Count; i++)
         {
            string? membership = searchEntry.Attributes["memberOf"][i].ToString();
            if (membership == null) continue;
            
            string[] explodedMembership = membership.Split(',');
            // Takes the text after the last '=' in the first component. Example:
            // "CN=Sales,OU=Groups,DC=corp" gives "Sales", while a value starting with "OU=" is
            // skipped.
            if (explodedMembership[0].StartsWith("CN="))
               myGroups.Add(explodedMembership[0].Split("=")[^1]);
         }
      }

      return myGroups;
   }
}
