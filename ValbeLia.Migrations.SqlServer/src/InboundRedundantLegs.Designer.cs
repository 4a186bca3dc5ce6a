using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.SqlServer.Migrations
{
    public partial class InboundRedundantLegs : Migration
    {
    }
}
