namespace ValbeLia.Migrations.MySql.Migrations
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;
    using ValbeLia.Data;

    public partial class ConvertInstanceTypesToAtherCore : Migration
    {
    }
}
