using ValbeLia.Data;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace ValbeLia.Migrations.SqlServer.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20261130211120_AddIntrameshAudioEncryption")]
public partial class AddIntrameshAudioEncryption : Migration
{
}
