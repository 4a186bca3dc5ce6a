using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

namespace ValbeLia.Migrations.MySql.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20261205143044_AddPanelMediaProfiles")]
public partial class AddPanelMediaProfiles : Migration;
