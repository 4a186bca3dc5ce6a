/*
 * Binds this migration class to AppDbContext under its migration id, so EF Core's tooling can find
 * it.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261102044640_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// Takes no arguments and does nothing, so the migrations runtime can create the class.
        /// </summary>
        public InitialCreate()
        {
        }
    }
}
