namespace ValbeLia;

/// <summary>
/// Thao tác trên endpoint gRPC: đọc cổng tường minh và thay cổng,
/// giữ nguyên scheme, host và path/query của endpoint.
/// </summary>
public static class GrpcAddress
{
    /// <summary>
    /// Cổng của <paramref name="address"/> nếu viết tường minh (bỏ qua cổng
    /// mặc định của scheme), không có cổng/URL lỗi trả null.
    /// </summary>
    public static int? PortOf(string address)
    {
        if (!TryParse(address, out Uri? uri) || uri!.IsDefaultPort || uri.Port <= 0)
        {
            return null;
        }
        return uri.Port;
    }

    /// <summary>
    /// `scheme://host:port` với scheme và host giữ nguyên từ <paramref name="address"/>
    /// (IP hay tên miền, IPv6 có `[]`) và <paramref name="port"/>
    /// thay cho cổng cũ. Trả null nếu <paramref name="address"/> không parse
    /// được thành URI có scheme+host hợp lệ hoặc <paramref name="port"/> ngoài
    /// 1..65535.
    /// </summary>
    public static string? WithPort(string address, int port)
    {
        if (!TryParse(address, out Uri? uri) || port < 1 || port > 65535)
        {
            return null;
        }

        // uri.Host của IPv6 có thể không kèm `[]`: buộc lại ngoặc cho IPv6,
        // các host khác (IPv4/tên miền) giữ nguyên.
        string host = uri!.HostNameType == UriHostNameType.IPv6
            ? "[" + uri.IdnHost.Trim('[', ']') + "]"
            : uri.Host;

        // Giữ path/query đã gửi nếu có; PathAndQuery mặc định ("/") bị coi là
        // RỖNG và cắt đi, TRỪ khi endpoint nhập vào có '/' cuối.
        string pathAndQuery = uri.PathAndQuery == "/" && !address.TrimEnd().EndsWith('/')
            ? ""
            : uri.PathAndQuery;
        return $"{uri.Scheme}://{host}:{port}{pathAndQuery}";
    }

    private static bool TryParse(string? address, out Uri? uri)
    {
        uri = null;
        if (string.IsNullOrWhiteSpace(address))
        {
            return false;
        }
        return Uri.TryCreate(address.Trim(), UriKind.Absolute, out uri)
            && !string.IsNullOrEmpty(uri.Host);
    }
}
