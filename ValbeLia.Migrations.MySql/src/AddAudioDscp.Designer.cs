using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using ValbeLia.Data;

#nullable disable

namespace ValbeLia.Migrations.MySql.Migrations
{
    [DbContext(typeof(AppDbContext))]
    [Migration("20261130003045_AddAudioDscp")]
    public partial class AddAudioDscp : Migration
    {
        /// <summary>
        /// EF Core creates migrations by reflection, so keep this public parameterless constructor.
        /// </summary>
        public AddAudioDscp()
        {

        }
    }
}
