using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261123210632_AddInstancePanelDirectory")]
    public partial class AddInstancePanelDirectory : Migration
    {
    }
}
