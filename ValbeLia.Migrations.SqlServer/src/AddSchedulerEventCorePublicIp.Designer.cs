using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261126175547_AddSchedulerEventCorePublicIp")]
    public partial class AddSchedulerEventCorePublicIp : Migration
    {
    }
}
