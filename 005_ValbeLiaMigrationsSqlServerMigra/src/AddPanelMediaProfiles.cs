using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddPanelMediaProfiles : Migration
    {
    }
}
