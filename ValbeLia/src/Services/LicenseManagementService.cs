/*
 * Wraps a LicenseSpring license manager so that each public method first gets a manager, refuses
 * the call when none is available, and then passes its arguments unchanged to the SDK method with
 * the same signature. GetMgr chooses the manager: an injected instance is used if there is one,
 * and otherwise the SDK's `GetInstance` is called again on every request. Any exception from that
 * lookup becomes null. Every forwarding method except IsOnline turns a null manager into an
 * InvalidOperationException, while IsOnline returns false. Results, and exceptions thrown by the
 * SDK methods themselves, reach the caller without being wrapped or logged.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using LicenseSpring;

namespace ValbeLia.Services
{
	    /// <summary>
	    /// Adapter around the LicenseSpring .NET SDK license manager.
	    /// Provides production APIs for fetching product details and installation files.
	    /// </summary>
	    public class LicenseManagementService
	    {
	        private readonly object _service;
	        /// <summary>
	        /// An optional manager supplied by the caller, for example a test double. When it is
	        /// null, every call goes through `LicenseManager.GetInstance()` instead, because
	        /// nothing is cached here.
	        /// </summary>
	        private readonly LicenseSpring.ILicenseManager? _licenseManager;
	        private readonly Microsoft.Extensions.Logging.ILogger<LicenseManagementService> _logger;

	        /// <summary>
	        /// Only the logger is required and a null logger throws ArgumentNullException. A null
	        /// configuration is tolerated through the `?.` read, and the manager defaults to null.
	        /// </summary>
	        public LicenseManagementService(
	            Microsoft.Extensions.Configuration.IConfiguration configuration,
	            Microsoft.Extensions.Logging.ILogger<LicenseManagementService> logger,
	            LicenseSpring.ILicenseManager? licenseManager = null)
	        {
	            _licenseManager = licenseManager;
	            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
	            var apiKey = configuration?["LicenseSpring:ManagementApiKey"];
	        }

	        /// <summary>
	        /// Returns the manager that every public method uses, or null when none can be
	        /// obtained. Callers decide whether null means an exception or a false result.
	        /// </summary>
	        private LicenseSpring.ILicenseManager? GetMgr()
	        {
	            try
	            {
	                // `??` gives the injected manager priority. The SDK lookup runs only when
	                // nothing was injected, and it runs again on every call.
	                return _licenseManager ?? LicenseSpring.LicenseManager.GetInstance();
	            }
	            catch
	            {
	                // Any failure in the SDK lookup is reported as "no manager". Callers therefore
	                // see the generic InvalidOperationException or false, never the SDK's own
	                // exception from this step.
	                return null;
	            }
	        }

	        /// <summary>
	        /// Forwards an air-gapped activation. The code, policy file path, key and policy id
	        /// reach the SDK untouched, and the SDK's ILicense is returned as is.
	        /// </summary>
	        public LicenseSpring.ILicense ActivateAirGapLicense(string code, string policyPath, string licenseKey, uint policyId)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.ActivateAirGapLicense(code, policyPath, licenseKey, policyId);
	        }

	        /// <summary>
	        /// Activation overloads start here. This one passes the activation data with the
	        /// optional account code, token flag and redirect URI. The two overloads below take a
	        /// LicenseID, with or without device variables.
	        /// </summary>
	        public LicenseSpring.ILicense ActivateLicense(string data, string? accountCode = null, bool useToken = false, string? redirectUri = null)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.ActivateLicense(data, accountCode, useToken, redirectUri);
	        }

	        public LicenseSpring.ILicense ActivateLicense(LicenseSpring.LicenseID licenseID, LicenseSpring.DeviceVariable[] deviceVariables)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.ActivateLicense(licenseID, deviceVariables);
	        }

	        public LicenseSpring.ILicense ActivateLicense(LicenseSpring.LicenseID licenseID)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.ActivateLicense(licenseID);
	        }

	        /// <summary>
	        /// A null response-file path is forwarded as null; how the SDK then locates the file is
	        /// up to the SDK.
	        /// </summary>
	        public LicenseSpring.ILicense ActivateLicenseOffline(string? activationResponseFile = null)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.ActivateLicenseOffline(activationResponseFile);
	        }

	        /// <summary>
	        /// The boolean result comes directly from the SDK; this method adds no checks of its
	        /// own.
	        /// </summary>
	        public bool ChangePassword(LicenseSpring.LicenseID licenseID, string newPassword)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.ChangePassword(licenseID, newPassword);
	        }

	        /// <summary>
	        /// Produces the activation code for the air-gapped flow. Its output is typically fed
	        /// into ActivateAirGapLicense together with the same license key.
	        /// </summary>
	        public string GetAirGapActivationCode(string initializationCode, string licenseKey)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetAirGapActivationCode(initializationCode, licenseKey);
	        }

	        /// <summary>
	        /// Returns the SDK's list of SSO URLs; GetSSOUrl below returns a single one for the
	        /// same arguments.
	        /// </summary>
	        public List<string> GetAllSSOUrls(string? accountCode = null, bool useToken = false)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetAllSSOUrls(accountCode, useToken);
	        }

	        public string[] GetAllVersions(LicenseSpring.LicenseID licenseID)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetAllVersions(licenseID);
	        }

	        public LicenseSpring.ILicenseUser[] GetCustomerLicenseUsers(LicenseSpring.Customer customer)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetCustomerLicenseUsers(customer);
	        }

	        /// <summary>
	        /// A null options object is passed through, so the SDK chooses which installation file
	        /// is returned.
	        /// </summary>
	        public LicenseSpring.InstallationFile GetInstallationFile(LicenseSpring.LicenseID licenseID, LicenseSpring.IInstallationFileOptions? options = null)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetInstallationFile(licenseID, options);
	        }

	        /// <summary>
	        /// Two overloads build an offline activation request file. The second also sends device
	        /// variables; both return the SDK's string result unchanged.
	        /// </summary>
	        public string GetOfflineActivationFile(LicenseSpring.LicenseID licenseID, string? activationRequestFile = null)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetOfflineActivationFile(licenseID, activationRequestFile);
	        }

	        public string GetOfflineActivationFile(LicenseSpring.LicenseID licenseID, LicenseSpring.DeviceVariable[] deviceVariables, string? activationRequestFile = null)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetOfflineActivationFile(licenseID, deviceVariables, activationRequestFile);
	        }

	        /// <summary>
	        /// This overload passes an explicit environment string. The overload below omits it and
	        /// defaults both include flags to false.
	        /// </summary>
	        public LicenseSpring.ProductDetails GetProductDetails(bool includeCustomFields, bool includeLatestVersion, string env)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetProductDetails(includeCustomFields, includeLatestVersion, env);
	        }

	        public LicenseSpring.ProductDetails GetProductDetails(bool includeCustomFields = false, bool includeLatestVersion = false)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetProductDetails(includeCustomFields, includeLatestVersion);
	        }

	        public string GetSSOUrl(string? accountCode = null, bool useToken = false)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetSSOUrl(accountCode, useToken);
	        }

	        /// <summary>
	        /// Trial license overloads: this one takes an optional customer and policy, and the
	        /// next takes only an email address.
	        /// </summary>
	        public LicenseSpring.LicenseID GetTrialLicense(LicenseSpring.Customer? user = null, string? licensePolicy = null)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetTrialLicense(user, licensePolicy);
	        }

	        public LicenseSpring.LicenseID GetTrialLicense(string email)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetTrialLicense(email);
	        }

	        /// <summary>
	        /// Lists licenses for a username and password. The SSO variant below takes SSO data
	        /// with a token flag and a redirect URI.
	        /// </summary>
	        public LicenseSpring.UserLicensesData[] GetUserLicenses(string username, string password)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetUserLicenses(username, password);
	        }

	        public LicenseSpring.UserLicensesData[] GetUserLicensesSSO(string data, bool useToken = false, string? redirectUri = null)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.GetUserLicensesSSO(data, useToken, redirectUri);
	        }

	        /// <summary>
	        /// Unlike the other methods, a missing manager yields false here instead of an
	        /// exception. The flag is passed to the SDK unchanged.
	        /// </summary>
	        public bool IsOnline(bool throwExceptions = false)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) return false;
	            return mgr.IsOnline(throwExceptions);
	        }

	        /// <summary>
	        /// Relinks the license using the given device-id algorithm and an optional user
	        /// password, returning the SDK's license.
	        /// </summary>
	        public LicenseSpring.ILicense RelinkLicense(LicenseSpring.DeviceIDAlgorithm deviceIdAlgorithm, string? userPassword = null)
	        {
	            var mgr = GetMgr();
	            if (mgr == null) throw new System.InvalidOperationException("License manager is not initialized properly.");
	            return mgr.RelinkLicense(deviceIdAlgorithm, userPassword);
	        }

	        /// <summary>
	        /// Exposes the `_service` field directly, typed as nullable object.
	        /// </summary>
	        public object? Service => _service;
	    }
	}
