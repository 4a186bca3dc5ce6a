using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddScheduler : Migration { }
}
