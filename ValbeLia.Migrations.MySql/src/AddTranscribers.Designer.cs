using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261112165630_AddTranscribers")]
    public partial class AddTranscribers : Migration
    {
    }
}
