using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    public partial class AddWebPanelRoleKeyPriority : Migration
    {
    }
}
