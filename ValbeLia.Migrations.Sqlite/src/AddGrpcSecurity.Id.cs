/*
 * Marks this partial Migration class as belonging to AppDbContext under the given migration
 * identifier; its body here holds only a constructor.
 */
namespace ValbeLia.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20261104211532_AddGrpcSecurity")]
public partial class AddGrpcSecurity : Migration
{
  /// <summary>
  /// Empty constructor, so an instance carries only the Migration base state.
  /// </summary>
  public AddGrpcSecurity()
  {
  }
}
