/*
 * Serves the SQLite database as a downloadable backup and replaces it with an uploaded file, each
 * action under its own authorization policy. Each action stages data in a uniquely named temp
 * file, and a finally block deletes that file whether the action returns or throws. Download
 * copies the live database into the temp file with SQLite's online backup and returns its bytes.
 * Restore writes the upload to the temp file and checks its header with IsValidSqliteFile. It then
 * closes the context's connection, clears the connection pools and copies the file over the
 * database path.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.WebServer.Controllers;

[ApiController]
[Route("api/[controller]/[Action]")]
public class BackupController : ControllerBase
{
    private readonly AppDbContext _context;
    private readonly ILogger<BackupController> _logger;

    public BackupController(AppDbContext context, ILogger<BackupController> logger)
    {
        _context = context;
        _logger = logger;
    }

    [Authorize(Policy = "SystemSettings_Read")]
    [HttpGet]
    public async Task<IActionResult> Download()
    {
        _logger.LogInformation("Database backup requested");

        var dbPath = _context.Database.GetConnectionString();
        // A GUID in the name keeps concurrent requests from sharing a temp file.
        var tempPath = Path.Combine(Path.GetTempPath(), $"backup_{Guid.NewGuid()}.db");

        try
        {
            // Use SQLite's backup API to create a consistent copy
            using (var sourceConnection = new SqliteConnection(dbPath))
            using (var destConnection = new SqliteConnection($"Data Source={tempPath};Pooling=False"))
            {
                sourceConnection.Open();
                destConnection.Open();
                sourceConnection.BackupDatabase(destConnection);
            }

            var fileBytes = await System.IO.File.ReadAllBytesAsync(tempPath);
            var fileName = $"backup_{DateTime.UtcNow:yyyyMMdd_HHmmss}.db";

            _logger.LogInformation("Database backup created: {FileName}", fileName);
            return File(fileBytes, "application/octet-stream", fileName);
        }
        finally
        {
            if (System.IO.File.Exists(tempPath))
                System.IO.File.Delete(tempPath);
        }
    }

    [Authorize(Policy = "SystemSettings_Write")]
    [HttpPost]
    public async Task<IActionResult> Restore(IFormFile file)
    {
        if (file == null || file.Length == 0)
            return BadRequest("No file provided");

        _logger.LogWarning("Database restore requested");

        // File.Copy needs a file path, so only the Data Source part is taken, while Download
        // passes the whole connection string.
        var dbPath = new SqliteConnectionStringBuilder(_context.Database.GetConnectionString()!).DataSource;
        var tempPath = Path.Combine(Path.GetTempPath(), $"restore_{Guid.NewGuid()}.db");

        try
        {
            using (var stream = System.IO.File.Create(tempPath))
            {
                await file.CopyToAsync(stream);
            }

            if (!IsValidSqliteFile(tempPath))
                return BadRequest("Invalid database file: not a valid SQLite database");

            await _context.Database.CloseConnectionAsync();
            // Pooled connections can keep the database file open, and clearing them lets the
            // overwrite below replace it.
            SqliteConnection.ClearAllPools();

            System.IO.File.Copy(tempPath, dbPath, overwrite: true);

            _logger.LogWarning("Database restored successfully from uploaded file");
            return Ok("Database restored successfully");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to restore database");
            return StatusCode(500, "Failed to restore database");
        }
        finally
        {
            if (System.IO.File.Exists(tempPath))
                System.IO.File.Delete(tempPath);
        }
    }

    /// <summary>
    /// Returns true only when the file has at least 15 bytes and they read as the SQLite header
    /// text. A shorter file or any I/O error gives false.
    /// </summary>
    private static bool IsValidSqliteFile(string path)
    {
        try
        {
            byte[] header = new byte[15];
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            if (stream.Read(header, 0, 15) < 15)
                return false;
            return System.Text.Encoding.ASCII.GetString(header) == "SQLite format 3";
        }
        catch
        {
            return false;
        }
    }
}
