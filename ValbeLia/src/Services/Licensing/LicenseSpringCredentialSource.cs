/*
 * Names where provider credentials were found; None is the default value.
 */
namespace ValbeLia.Services.Licensing;

public enum LicenseSpringCredentialSource { None, Configuration, Embedded, Mixed }
