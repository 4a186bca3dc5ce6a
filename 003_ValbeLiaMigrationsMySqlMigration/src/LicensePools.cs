using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations;

[DbContext(typeof(AppDbContext))]
[Migration("20261121184434_LicensePools")]
public partial class LicensePools : Migration;
