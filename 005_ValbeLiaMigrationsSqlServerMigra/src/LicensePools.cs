using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261121184425_LicensePools")]
    public partial class LicensePools : Migration
    {
        /// <summary>
        /// EF Core instantiates migrations through a parameterless constructor; the attribute's
        /// timestamp id orders this step.
        /// </summary>
        public LicensePools()
        {
        }
    }
}
