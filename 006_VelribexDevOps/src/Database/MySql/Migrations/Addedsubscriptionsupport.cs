using Microsoft.EntityFrameworkCore.Migrations;

namespace Velribex.DevOps.Database.MySql.Migrations
{
    public partial class Addedsubscriptionsupport : Migration
    {
    }
}
