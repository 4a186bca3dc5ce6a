using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;
using ValbeLia.Data.DbContext;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations;

public partial class AddIpv6Settings : Migration
{
}
