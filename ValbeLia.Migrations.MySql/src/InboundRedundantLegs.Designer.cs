using ValbeLia.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations {
  [DbContext(typeof(AppDbContext))]
  [Migration("20261203132538_InboundRedundantLegs")]
  public partial class InboundRedundantLegs : Migration {
    /// <summary>
    /// Migration tooling creates this type by reflection and needs a public parameterless
    /// constructor.
    /// </summary>
    public InboundRedundantLegs() {
    }
  }
}
