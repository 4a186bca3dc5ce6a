using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Migrations.MySql;
using Pomelo.EntityFrameworkCore.MySql.Storage;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(ValbeLia.Migrations.MySql.AppDbContext))]
    [Migration("20261126154842_AddWebPanelRoleVideo")]
    public partial class AddWebPanelRoleVideo : Migration
    {
    }
}
