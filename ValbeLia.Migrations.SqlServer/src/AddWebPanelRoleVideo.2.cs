#pragma warning disable CA1861
using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class AddWebPanelRoleVideo : Migration
    {
    }
}
