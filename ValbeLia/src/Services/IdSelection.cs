using System.Collections;

namespace ValbeLia.Services;

/// <summary>
/// The session ids one action on the core applies to. Written from its caller
/// (VideoRecordingLiveController), which selects one id.
/// </summary>
public sealed class IdSelection<T>(params T[] ids) : IEnumerable<T>
{
    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ids).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
