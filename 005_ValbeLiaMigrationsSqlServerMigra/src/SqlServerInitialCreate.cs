namespace ValbeLia.Migrations.SqlServer.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;


    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20260602033400_SqlServerInitialCreate")]
    public partial class SqlServerInitialCreate : Migration
    {
    }
}
