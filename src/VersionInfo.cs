/*
 * Reads the most recent row of the MySQL versions table into a VersionsDto, with Dapper mapping
 * columns to properties by matching names.
 */
using Dapper;
using MySql.Data.MySqlClient;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UpdaterVersion10
{
    public class VersionsDto
    {
        public Int32 ver_id { get; set; }
        public Int32 ver_type { get; set; }
        public DateTime ver_dt { get; set; }
        public string ver_who { get; set; }
        public string ver_major { get; set; }
        public string ver_minor { get; set; }
        public string ver_build { get; set; }
        public string ver_revision { get; set; }
    }

    class VersionInfo
    {
        public static async Task<VersionsDto> GetVersionInfo( dbMySQLInfo info)
        {
            try
            {
                using (var connection = new MySqlConnection(info.connection))
                {
                    string SQL = @"
SELECT
    *
FROM
    versions
ORDER BY ver_dt DESC ";

                    var results = await connection.QueryAsync<VersionsDto>(SQL);

                    // Rows are sorted newest ver_dt first, so index 0 is the latest; an empty
                    // table throws here and the catch turns that into null.
                    return (results.ToList())[0];

                }
            }
            catch(Exception)
            {
                // Any failure, including a failed connection or query, yields null instead of an
                // exception.
                return null;
            }
        }
    }
}
