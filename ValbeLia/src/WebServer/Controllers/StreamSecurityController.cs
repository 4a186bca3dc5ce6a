using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ValbeLia.WebServer.DataTransferObjects;
using System.Security.Cryptography;

namespace ValbeLia.WebServer.Controllers {
    /// <summary>
    /// Pairing for the streaming server: shared stream keys and pairing codes.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class StreamSecurityController : ControllerBase {
        /// <summary>
        /// Generates a new key to pair with the other core by hand.
        /// </summary>
        [Authorize, HttpPost]
        public ActionResult<StreamKeyDto> GenerateKey() {
            return new StreamKeyDto { Key = StreamSecrets.GenerateKey() };
        }

        /// <summary>
        /// Generates a pairing code for another Quamenia core, pointing at the given endpoint.
        /// </summary>
        [Authorize, HttpPost]
        public ActionResult<PairingCodeDto> CreatePairingCode([FromBody] PairingCodeRequestDto request) {
            // A null, empty or all-whitespace endpoint becomes empty text, so the one length check
            // below rejects all three.
            var endpoint = request.Endpoint?.Trim() ?? "";
            if (endpoint.Length == 0) {
                return BadRequest("Enter the address and port the other core reaches this core's key exchange on.");
            }
            try {
                var code = StreamSecrets.NewPairingCode(endpoint);
                return new PairingCodeDto { Code = code.Code, PairingId = code.PairingId, Endpoint = code.Endpoint };
            } catch (ArgumentException e) {
                // An ArgumentException from NewPairingCode becomes a 400 carrying its message; any
                // other exception is not caught here.
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Reads a pairing code and returns the pairing it is for and its endpoint, without the code itself.
        /// </summary>
        [Authorize, HttpPost]
        public ActionResult<PairingCodeDto> ReadPairingCode([FromBody] PairingCodeTextDto request) {
            // A missing Code is decoded as empty text, and a null result means the text is not a
            // pairing code.
            var code = StreamSecrets.DecodePairingCode(request.Code ?? "");
            if (code == null) {
                return BadRequest("That is not a stream pairing code. It starts with " + StreamSecrets.PairingCodePrefix);
            }
            // Code is always returned empty, so reading a code never echoes the code itself back.
            return new PairingCodeDto { Code = "", PairingId = code.PairingId, Endpoint = code.Endpoint };
        }
    }
}
