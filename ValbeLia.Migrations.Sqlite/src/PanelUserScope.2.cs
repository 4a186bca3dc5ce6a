using Microsoft.EntityFrameworkCore.Migrations;

namespace ValbeLia.Migrations
{
    /// <inheritdoc />
    public partial class PanelUserScope : Migration
    {
    }
}
