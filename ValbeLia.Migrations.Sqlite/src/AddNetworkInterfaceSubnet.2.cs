using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace ValbeLia.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261128081358_AddNetworkInterfaceSubnet")]
    public partial class AddNetworkInterfaceSubnet : Migration
    {
    }
}
