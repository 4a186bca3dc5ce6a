using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
    [Migration("20261130014256_AddVideoDscp")]
    public partial class AddVideoDscp : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection, which needs a public parameterless
        /// constructor.
        /// </summary>
        public AddVideoDscp()
        {
        }
    }
}
