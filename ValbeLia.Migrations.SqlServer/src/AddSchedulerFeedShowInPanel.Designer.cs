#nullable disable
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20261119223650_AddSchedulerFeedShowInPanel")]
public partial class AddSchedulerFeedShowInPanel : Migration
{
}
