using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using ValbeLia.Data;
using ValbeLia.Data.Enums;
using System.Linq.Expressions;
using System.Text.Json;


#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    /// <inheritdoc />
    public partial class AddNetworkInterfaceSubnet : Migration
    {
        /// <summary>
        /// EF Core creates migrations through reflection, so this class must keep a public
        /// parameterless constructor.
        /// </summary>
        public AddNetworkInterfaceSubnet()
        {
        }
    }
}
