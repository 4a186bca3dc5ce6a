using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126052830_AddVideoStreams")]
    public partial class AddVideoStreams : Migration
    {
    }
}
