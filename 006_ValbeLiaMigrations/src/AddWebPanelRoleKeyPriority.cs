using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia;

#nullable disable

namespace ValbeLia.Migrations
{
    public partial class AddWebPanelRoleKeyPriority : Migration
    {
        /// <summary>
        /// EF Core creates migrations through a public parameterless constructor, so it must stay.
        /// </summary>
        public AddWebPanelRoleKeyPriority()
        {
        }
    }
}
