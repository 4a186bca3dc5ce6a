using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection, needing this parameterless constructor.
        /// </summary>
        public InitialCreate()
        {
        }
    }
}
