using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126034956_AddAvbTransportAndCoreInstanceDefaults")]
    public partial class AddAvbTransportAndCoreInstanceDefaults : Migration
    {
    }
}
