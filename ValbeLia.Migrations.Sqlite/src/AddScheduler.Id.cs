using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20261113022013_AddScheduler")]
public partial class AddScheduler : Migration
{
}
