#pragma warning disable 1591

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using ValbeLia.Migrations.SqlServer;

    [DbContext(typeof(AppDbContext))]
    [Migration("20261130223830_AddSchedulerAudioAddress")]
    public partial class AddSchedulerAudioAddress : Migration { }
}
