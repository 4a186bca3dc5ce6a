/*
 * Declares enums recording a license's model and what decided it, its offline allowance source and
 * its grace source.
 */
namespace ValbeLia.Services.Licensing;

public enum LicenseModel { Perpetual, TimeLimited, Subscription }

public enum LicenseModelSource { Unknown, Sdk, Policy, ExpiryHeuristic }

public enum OfflineAllowanceSource { Unlimited, LicenseCustomField, Policy, GlobalDefault, LicenseFeature }

public enum GraceSource { None, Sdk, SdkSubscription, Policy, PolicyByModel }
