using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;
using ValbeLia.Migrations.MySql.Migrations;

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261106151612_AddWebPanelExposureAndAcme")]
    public partial class AddWebPanelExposureAndAcme : Migration
    {
    }
}
