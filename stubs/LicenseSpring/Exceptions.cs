// LicenseSpring stand-in: the SDK's kind of errors. The stand-in's licence server answers every
// request with LicenseServerException; an offline activation response fails with
// LicenseSpringException and an air-gap one with AirGapActivationException. See LicenseManager.cs.
namespace LicenseSpring;

public class LicenseSpringException : Exception
{
    public LicenseSpringException(string message) : base(message)
    {
    }
}

public class LicenseServerException : LicenseSpringException
{
    public LicenseServerException(string message) : base(message)
    {
    }
}

public class AirGapActivationException : LicenseSpringException
{
    public AirGapActivationException(string message) : base(message)
    {
    }
}

public class LicenseManagerNotInitializedException : LicenseSpringException
{
    public LicenseManagerNotInitializedException(string message) : base(message)
    {
    }
}
