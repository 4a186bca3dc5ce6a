using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261115163533_DuplexStreams")]
    public partial class DuplexStreams : Migration
    {
        /// <summary>
        /// Parameterless constructor lets EF Core instantiate this migration via reflection when
        /// applying or reverting it.
        /// </summary>
        public DuplexStreams()
        {
        }
    }
}
