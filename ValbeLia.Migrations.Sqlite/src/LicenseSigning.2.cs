/*
 * Tags the migration with its database context and identifier, so EF Core can find and order it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
namespace ValbeLia.Migrations
{
	[DbContext(typeof(AppDbContext))]
	[Migration("20261121223249_LicenseSigning")]
	public partial class LicenseSigning : Migration
	{
		/// <summary>
		/// EF Core creates migrations through a public parameterless constructor.
		/// </summary>
		public LicenseSigning() { }
	}
}
