/*
 * Holds a Kestrel settings error as a code, message and endpoint.
 */
using ValbeLia.WebServer.Services;
namespace ValbeLia.WebServer.Controllers {
	public class KestrelSettingsErrorDto {
		public KestrelSettingsError Code { get; set; }
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		public string Message { get; set; } = "";
		public string Endpoint { get; set; }
	}
}
