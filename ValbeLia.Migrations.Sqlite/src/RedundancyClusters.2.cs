/*
 * Part of an Entity Framework Core migration class, tied by its attributes to AppDbContext and the
 * RedundancyClusters migration id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115171000_RedundancyClusters")]
    public partial class RedundancyClusters : Migration
    {
        /// <summary>
        /// Adds no setup beyond the base Migration constructor.
        /// </summary>
        public RedundancyClusters()
        {
        }
    }
}
