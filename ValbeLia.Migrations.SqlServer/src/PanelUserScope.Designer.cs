namespace ValbeLia.Migrations.SqlServer.Migrations;

[Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(AppDbContext))]
[Microsoft.EntityFrameworkCore.Migrations.Migration("20261203072326_PanelUserScope")]
public partial class PanelUserScope : Microsoft.EntityFrameworkCore.Migrations.Migration
{
}
