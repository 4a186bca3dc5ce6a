using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using ValbeLia.Data;

namespace ValbeLia.Migrations.SqlServer.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20261117182121_AddParticipantNameConfirmedAt")]
/// <inheritdoc />
public partial class AddParticipantNameConfirmedAt : Migration
{
}
