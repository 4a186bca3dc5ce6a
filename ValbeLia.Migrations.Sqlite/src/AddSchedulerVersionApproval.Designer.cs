using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261207183810_AddSchedulerVersionApproval")]
    public partial class AddSchedulerVersionApproval : Migration
    {
    }
}
