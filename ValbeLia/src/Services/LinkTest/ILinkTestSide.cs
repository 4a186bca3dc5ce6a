using ValbeLia.Protos;

namespace ValbeLia.Services.LinkTest;

/// <summary>
/// Starting is the default value; Completed, Partial, Failed and Cancelled are the end states.
/// </summary>
public enum LinkTestState { Starting, Running, Reporting, Completed, Partial, Failed, Cancelled }

/// <summary>
/// One side of a link test, disposed asynchronously when the test ends.
/// </summary>
public interface ILinkTestSide : IAsyncDisposable
{
    Task SendAsync(LinkTestCommand command, CancellationToken cancellationToken);

    /// <summary>
    /// Updates streams until the token cancels or the stream ends.
    /// </summary>
    IAsyncEnumerable<LinkTestUpdate> Updates(CancellationToken cancellationToken);
}
