using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace ValbeLia.Migrations
{
    public partial class AddInterfaceMulticastCapability : Migration
    {
    }
}
