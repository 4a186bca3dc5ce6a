using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Pomelo.EntityFrameworkCore.MySql.Metadata;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126230139_AddKeyTextMessaging")]
    public partial class AddKeyTextMessaging : Migration
    {
    }
}
