using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations;

/// <inheritdoc />
public partial class AddSchedulerResourcePairing : Migration
{
}
