using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261125205543_AddInputDeviceDirectOut")]
    public partial class AddInputDeviceDirectOut : Migration
    {
    }
}
