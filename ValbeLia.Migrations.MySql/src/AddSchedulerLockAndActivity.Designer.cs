using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <summary>
    /// Adds scheduler_lock and scheduler_activity tables.
    /// </summary>
    [DbContext(typeof(AppDbContext))]
    [Migration("20261123225900_AddSchedulerLockAndActivity")]
    public partial class AddSchedulerLockAndActivity : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection, so this constructor must stay public and
        /// parameterless.
        /// </summary>
        public AddSchedulerLockAndActivity()
        {
        }
    }
}
