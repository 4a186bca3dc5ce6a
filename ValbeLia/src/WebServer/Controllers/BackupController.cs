/*
 * Copies the SQLite database out and back in. Download uses SqliteConnection.BackupDatabase to
 * write the live database into a uniquely named temp file, reads that file into memory, and
 * returns it as an attachment named with the UTC time. Restore saves the upload to a temp file and
 * checks its SQLite header. It then closes the context's connection and clears all connection
 * pools before overwriting the database file. Both actions delete their temp file in a finally
 * block, whether they succeed or fail.
 */
using System.Text;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using ValbeLia.WebServer.DataTransferObjects;

namespace ValbeLia.WebServer.Controllers
{

    [ApiController]
    [Route("api/[controller]/[Action]")]
    public class BackupController(AppDbContext context, ILogger<BackupController> logger) : ControllerBase
    {
        private AppDbContext _context = context;
        private ILogger<BackupController> _logger = logger;

        [Authorize(Policy = PermissionGroups.SystemSettings + Access.ReadSuffix)]
        [HttpGet]
        public async Task<IActionResult> Download()
        {
            _logger.LogInformation("Database backup requested");
            // The connection string is taken from the EF context, and the '!' assumes one is
            // configured.
            var connectionString = _context.Database.GetConnectionString()!;

            // The GUID keeps concurrent requests from sharing a temp file.
            var tempPath = Path.Combine(Path.GetTempPath(), $"backup_{Guid.NewGuid()}.db");
            try
            {
                // The SQLite online backup copies the database through an open connection. The
                // target has Pooling=False, so disposing it releases the file and the delete in
                // finally can remove it.
                using (var source = new SqliteConnection(connectionString))
                using (var dest = new SqliteConnection($"Data Source={tempPath};Pooling=False"))
                {
                    source.Open();
                    dest.Open();
                    source.BackupDatabase(dest);
                }

                // The whole file is read into memory because the finally block deletes it before
                // the response is sent.
                var bytes = await System.IO.File.ReadAllBytesAsync(tempPath);
                var fileName = $"backup_{DateTime.UtcNow:yyyyMMdd_HHmmss}.db";
                _logger.LogInformation("Database backup created: {FileName}", fileName);
                return File(bytes, "application/octet-stream", fileName);
            }
            finally
            {
                if (System.IO.File.Exists(tempPath))
                {
                    System.IO.File.Delete(tempPath);
                }
            }
        }

        [Authorize(Policy = PermissionGroups.SystemSettings + Access.WriteSuffix)]
        [HttpPost]
        public async Task<IActionResult> Restore(IFormFile? file)
        {
            if (file == null || file.Length == 0)
            {
                return BadRequest("No file provided");
            }

            _logger.LogWarning("Database restore requested");
            var connectionString = _context.Database.GetConnectionString()!;
            // This is the path of the database file that Restore overwrites.
            var dbPath = new SqliteConnectionStringBuilder(connectionString).DataSource;
            var tempPath = Path.Combine(Path.GetTempPath(), $"restore_{Guid.NewGuid()}.db");

            try
            {
                // The upload goes to disk first, so the header can be checked before the live
                // database is touched.
                using (var stream = System.IO.File.Create(tempPath))
                {
                    await file.CopyToAsync(stream);
                }

                if (!IsValidSqliteFile(tempPath))
                {
                    return BadRequest("Invalid database file: not a valid SQLite database");
                }

                // The context's connection is closed and the pools are cleared so that no open
                // connection keeps the old file in use while it is replaced.
                await _context.Database.CloseConnectionAsync();

                SqliteConnection.ClearAllPools();

                System.IO.File.Copy(tempPath, dbPath, overwrite: true);
                _logger.LogWarning("Database restored successfully from uploaded file");
                return Ok("Database restored successfully");
            }
            catch (Exception ex)
            {
                // Any failure in copying, checking or overwriting is logged and returned as 500;
                // the temp file is still removed.
                _logger.LogError(ex, "Failed to restore database");
                return StatusCode(500, "Failed to restore database");
            }
            finally
            {
                if (System.IO.File.Exists(tempPath))
                {
                    System.IO.File.Delete(tempPath);
                }
            }
        }

        /// <summary>
        /// Accepts a file only if its first 15 bytes read as ASCII "SQLite format 3". A shorter
        /// file, or any exception while opening or reading, gives false.
        /// </summary>
        private static bool IsValidSqliteFile(string path)
        {
            try
            {
                var header = new byte[15];
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    if (fs.Read(header, 0, 15) < 15)
                    {
                        return false;
                    }

                    return Encoding.ASCII.GetString(header) == "SQLite format 3";
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
