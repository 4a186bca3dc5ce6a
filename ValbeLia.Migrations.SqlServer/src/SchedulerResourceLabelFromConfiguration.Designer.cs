using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261119024737_SchedulerResourceLabelFromConfiguration")]
    public partial class SchedulerResourceLabelFromConfiguration : Migration
    {
    }
}
