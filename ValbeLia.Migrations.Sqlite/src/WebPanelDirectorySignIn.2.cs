namespace ValbeLia.Migrations
{
    public partial class WebPanelDirectorySignIn : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
