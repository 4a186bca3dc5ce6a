using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115171006_RedundancyClusters")]
    public partial class RedundancyClusters : Migration
    {
        /// <summary>
        /// Empty constructor; the DbContext and Migration attributes let EF Core tooling find this
        /// migration under AppDbContext.
        /// </summary>
        public RedundancyClusters()
        {
        }
    }
}
