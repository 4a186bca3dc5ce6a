using DnsClient;

namespace ValbeLia.Services.WebPanel;

/// <summary>
/// Reads the TXT records of one name through the machine's resolver, so the Let's Encrypt page can tell
/// whether the dns-01 record it asked for is visible yet. A failed lookup is reported, not thrown.
/// </summary>
public static class DnsTxtLookup
{
    public sealed record Result(bool Answered, List<string> Values, string? Error);

    public static async Task<Result> LookupAsync(string name, CancellationToken cancellationToken)
    {
        try
        {
            var client = new LookupClient(new LookupClientOptions { UseCache = false });
            var response = await client.QueryAsync(name, QueryType.TXT, QueryClass.IN, cancellationToken);
            if (response.HasError)
            {
                return new Result(false, [], response.ErrorMessage);
            }
            var values = response.Answers.TxtRecords().Select(r => string.Concat(r.Text)).ToList();
            return new Result(values.Count > 0, values, null);
        }
        catch (DnsResponseException ex)
        {
            return new Result(false, [], ex.Message);
        }
    }
}
